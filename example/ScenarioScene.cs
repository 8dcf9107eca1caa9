using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects;
using Assets.Resources.Scripts.GameObjects.InterfaceObjects;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using CompleteProject;
using Resources.Scripts.GameObjects.InterfaceShortScripts;
using Resources.Scripts.Server.Analytics;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program {
    /// <summary>
    /// The main screen. The panels' scripts come first and InterfaceControl last, since its Start
    /// loads the game through them. The buttons that the code presses itself (the info button,
    /// the settings button, and the arrow, picture and back buttons the tutorial's tips press) are
    /// wired to the handlers the scene gives them; the player calls the other handlers by name.
    /// </summary>
    private static void registerScenarioScene() {
        EngineHost.registerScene("ScenarioScene", () => {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("CanvasMain").AddComponent<Canvas>();
            make("CanvasInfo", typeof(PanelInfo));
            make("ScenarioLockPanel", typeof(ScenarioLockPanel));
            make("IncTimeText", typeof(Timer));
            make("Purchaser", typeof(Purchaser));
            make("ButtonNewYear", typeof(NewYearBonusAttacher));
            new GameObject("TextPlayerName").AddComponent<Text>();
            make("ButtonSaveNick", typeof(PlayerNickSaver)).GetComponent<PlayerNickSaver>().gameObj = GameObject.Find("TextPlayerName");
            make("MusicObjectContainer", typeof(MusicControl));
            GameObject container = make("ScriptsContainter", typeof(MessageControl), typeof(AnalyticsClient),
                typeof(GameSession), typeof(UnityAds), typeof(AnimStarter), typeof(PlayerLearning), typeof(FPSDisplay),
                typeof(SleepSettingControl), typeof(ScriptContainerChecker));
            container.GetComponent<ScriptContainerChecker>().scriptContainer = container;
            InterfaceControl main = container.AddComponent<InterfaceControl>();
            AnimStarter anim = container.GetComponent<AnimStarter>();
            make("ButtonInfo", typeof(Button)).GetComponent<Button>().onClick.AddListener(
                () => anim.showScenarioInfo(GameObject.Find("CanvasInfo").GetComponent<Animator>()));
            make("Settings", typeof(Button), typeof(MightClickSoundButtonAttacher)).GetComponent<Button>().onClick.AddListener(
                () => anim.settingsClick(GameObject.Find("PanelSettings").GetComponent<Animator>()));
            make("ImageRight", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => main.switchScenario(1));
            make("BackgroundImage", typeof(Button), typeof(HardClickSoundButtonAttacher)).GetComponent<Button>()
                .onClick.AddListener(main.scenarioClick);
            make("BackButton", typeof(Button)).GetComponent<Button>().onClick.AddListener(main.buttonBackClick);
        });
        // The dialog's text opens its links; the award plays its sound; the tip's frame blinks.
        EngineHost.registerPrefab("Prefabs/CanvasDialogBox",
            box => box.transform.Find("Panel/Panel/PanelText/Text").gameObject.AddComponent<TextMeshLinkHandler>());
        EngineHost.registerPrefab("Prefabs/Award", award => award.AddComponent<AwardSoundPlayOnAppear>());
        EngineHost.registerPrefab("Prefabs/TipsPanel",
            tips => tips.transform.Find("ButtonTip").gameObject.AddComponent<ObjectHighlightingImage>());
    }
}
