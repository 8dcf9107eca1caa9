using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.MiniQuest;
using Resources.Scripts.StartQuest;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program {
    /// <summary>
    /// The prologue, opened over the main screen: StartQuestMQR with its fields (the skip button
    /// starts disabled; step 21 enables it) and, over it, the intro text panel with
    /// TextAnimationControl. The page arrows and the tap on the intro panel are wired in the
    /// editor: the player calls StartQuestMQR.switchTextPage and TextAnimationControl.blackPanelClicked.
    /// </summary>
    private static void registerStartQuestScene() {
        EngineHost.registerScene("StartQuestScene", () => {
            new GameObject("StartQuestCamera").AddComponent<Camera>();
            GameObject canvas = make("StartQuestCanvas", typeof(Canvas));
            Transform panel = canvas.transform.Find("QuestPanel");
            GameObject description = panel.Find("DescriptionText").gameObject;
            description.AddComponent<TextMeshProUGUI>();
            GameObject prev = panel.Find("PrevPage").gameObject;
            prev.AddComponent<Button>();
            GameObject next = panel.Find("NextPage").gameObject;
            next.AddComponent<Button>();
            GameObject buttonsParent = panel.Find("ButtonsParent").gameObject;
            buttonsParent.AddComponent<ScrollRect>();
            GameObject answers = panel.Find("ButtonsParent/Answers").gameObject;
            GameObject pass = panel.Find("ButtonPass").gameObject;
            pass.AddComponent<Button>().interactable = false;
            GameObject intro = canvas.transform.Find("TextPanel").gameObject;
            intro.transform.Find("StartingText").gameObject.AddComponent<TextMeshProUGUI>();
            intro.AddComponent<TextAnimationControl>();

            StartQuestMQR mqr = make("StartQuestScripts", typeof(StartQuestMQR)).GetComponent<StartQuestMQR>();
            mqr.questPanel = panel.gameObject;
            mqr.descriptionText = description;
            mqr.buttonsScroll = answers;
            mqr.buttonsParent = buttonsParent;
            mqr.nextPageButton = next;
            mqr.prevPageButton = prev;
            mqr.passButton = pass;
        });
        // The nick popup of "меня зовут...": its button saves the nick typed in its field
        // (PlayerNickSaver finds the field under the name the code reads, TextPlayerName).
        EngineHost.registerPrefab("Prefabs/PanelEnterNickName", panel => {
            Text field = panel.transform.Find("Panel/InputField/TextPlayerName").gameObject.AddComponent<Text>();
            panel.transform.Find("Panel/Button").gameObject.AddComponent<PlayerNickSaver>().gameObj = field.gameObject;
        });
    }
}
