using Assets.Resources.Scripts.GameObjects.Rating;
using Resources.Scripts.Server.Score;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program {
    /// <summary>
    /// The leaderboard, opened over the main screen. The page field starts at "0" (no page known
    /// yet) and its value change calls playerChangedPage, as the scene wires it: the presenter
    /// skips the first change, the page of its first answer.
    /// </summary>
    private static void registerRatingScene() {
        EngineHost.registerScene("RatingScene", () => {
            new GameObject("ScoreCamera").AddComponent<Camera>();
            GameObject canvas = new GameObject("CanvasRating");
            canvas.AddComponent<Canvas>();
            GameObject panel = new GameObject("PanelRating");
            panel.transform.SetParent(canvas.transform);
            new GameObject("Players").transform.SetParent(panel.transform);
            GameObject page = new GameObject("InputFieldPage");
            page.transform.SetParent(panel.transform);
            GameObject loading = new GameObject("LoadingSymbol");
            loading.transform.SetParent(panel.transform);
            loading.AddComponent<Image>().sprite = new Sprite { name = "loading" };
            GameObject scripts = make("RatingScripts", typeof(ScoreClient), typeof(PlayerProfilePanel), typeof(RatingPresenter));
            RatingPresenter presenter = scripts.GetComponent<RatingPresenter>();
            presenter.loadingSymbol = loading;
            InputField field = page.AddComponent<InputField>();
            field.text = "0";
            field.onValueChanged.AddListener(_ => presenter.playerChangedPage());
        });
    }
}
