namespace Assets.Resources.Scripts.Controls {
    /// <summary>
    /// Scenes by name: SceneControl loads and unloads a scene by the member name.
    /// </summary>
    public enum TScenes {
        ScenarioScene,
        QuestScene,
        ShopScene,
        RatingScene,
        StartQuestScene,
    }
}
