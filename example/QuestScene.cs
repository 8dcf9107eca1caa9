using System;
using System.Globalization;
using Assets.Resources.Scripts.GameObjects;
using Assets.Resources.Scripts.GameObjects.Rating.RateUsWindow;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.MiniQuest.Testing;
using Resources.Scripts.GameObjects.InterfaceShortScripts;
using Resources.Scripts.QuestSettings;
using Resources.Scripts.SaveLoad;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Program {
    /// <summary>
    /// The quest screen, opened over the main screen. MQR, then the checker and the two settings
    /// scripts on `Scripts` (SaveLoader finds MQR there to save the progress); the objects carry
    /// the names that MQR and QuestStyleSetting find. The page arrows, the style button and the
    /// text size buttons are wired in the editor: the player calls MQR.switchTextPage,
    /// QuestStyleSetting.changeStyleClicked and QuestTextSizeSetting.fontSizeIncreased/Decreased.
    /// </summary>
    private static void registerQuestScene() {
        EngineHost.registerScene("QuestScene", () => {
            new GameObject("Quest Camera").AddComponent<Camera>();
            GameObject canvas = make("CanvasMiniQuest", typeof(Canvas));
            Transform panel = canvas.transform.Find("QuestPanel");
            panel.Find("TextWindow").gameObject.AddComponent<Image>();
            GameObject description = panel.Find("TextWindow/Description Text").gameObject;
            description.AddComponent<TextMeshProUGUI>();
            GameObject prev = panel.Find("TextWindow/PrevPage").gameObject;
            prev.AddComponent<Button>();
            GameObject next = panel.Find("TextWindow/NextPage").gameObject;
            next.AddComponent<Button>();
            GameObject items = panel.Find("PanelItems").gameObject;
            items.AddComponent<GridLayoutGroup>();
            GameObject buttonsParent = panel.Find("ButtonsParent").gameObject;
            buttonsParent.AddComponent<ScrollRect>();
            GameObject answers = panel.Find("ButtonsParent/Answers").gameObject;
            panel.Find("ScrollbarButtons/Sliding Area/Handle");
            panel.Find("ChangeStyleBut").gameObject.AddComponent<Image>();
            panel.Find("BackButton").gameObject.AddComponent<BackButtonClickedInQuestAttacher>();
            GameObject settings = panel.Find("PanelQuestSettings").gameObject;
            settings.AddComponent<HidePanelIfClickOutside>().animator = settings.GetComponent<Animator>();

            GameObject scripts = make("Scripts", typeof(MQR), typeof(QuestScriptsChecker), typeof(QuestStyleSetting),
                typeof(QuestTextSizeSetting));
            scripts.GetComponent<QuestScriptsChecker>().scriptContainer = scripts;
            MQR mqr = scripts.GetComponent<MQR>();
            mqr.questPanel = panel.gameObject;
            mqr.descriptionText = description;
            mqr.buttonsScroll = answers;
            mqr.buttonsParent = buttonsParent;
            mqr.panelItems = items;
            mqr.nextPageButton = next;
            mqr.prevPageButton = prev;
        });
        // The Testing helpers, put on the main screen as a developer drops them into the scene:
        // the setting TEST_QUEST=<quest name> adds StartMiniQuestFromInterface naming that quest,
        // TEST_RANDOM_QUEST=<seconds> adds StartQuestRandomTime running with that timeout.
        SceneManager.sceneLoaded += (scene, mode) => {
            if (scene.name != "ScenarioScene") {
                return;
            }
            string questName = Environment.GetEnvironmentVariable("TEST_QUEST");
            string timeout = Environment.GetEnvironmentVariable("TEST_RANDOM_QUEST");
            if (!string.IsNullOrEmpty(questName)) {
                new GameObject("TestQuest").AddComponent<StartMiniQuestFromInterface>().questName = questName;
            }
            if (!string.IsNullOrEmpty(timeout)) {
                StartQuestRandomTime random = new GameObject("TestRandomQuest").AddComponent<StartQuestRandomTime>();
                random.TIMEOUT = float.Parse(timeout, CultureInfo.InvariantCulture);
                random.pauseTimer = false;
            }
        };
        // The quest rating window: five stars under StarHighlighter, each click selecting its
        // index, as the prefab wires them.
        EngineHost.registerPrefab("Prefabs/RatePanel", window => {
            StarHighlighter stars = window.transform.Find("Panel/Stars").gameObject.AddComponent<StarHighlighter>();
            for (int i = 0; i < 5; i++) {
                int index = i;
                Button star = window.transform.Find("Panel/Stars/Star" + (i + 1)).gameObject.AddComponent<Button>();
                star.onClick.AddListener(() => stars.selectedChanged(index));
            }
        });
        // The rate-us offer: the labels of its two buttons (the objects the code finds are the
        // labels themselves); its close button is the title's Image.
        EngineHost.registerPrefab("Prefabs/RateUs", offer => {
            offer.transform.Find("Panel/PanelTitle/Text").gameObject.AddComponent<Text>().text = "Оцените нас";
            offer.transform.Find("Panel/PanelButtons/ButtonYes/Text").gameObject.AddComponent<Text>().text = "Оценить";
            offer.transform.Find("Panel/PanelButtons/ButtonNo/Text").gameObject.AddComponent<Text>().text = "Никогда";
        });
    }
}
