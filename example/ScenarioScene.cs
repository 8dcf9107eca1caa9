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
    /// loads the game through them.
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
            container.AddComponent<InterfaceControl>();
        });
    }
}
