namespace Assets.Resources.Scripts.GameObjects.Enums {
    /// <summary>
    /// Keys of the scene parameters (SceneControl stores them by member name).
    /// </summary>
    public enum SceneParameterEnum {
        questNumber,
        questName,
        passedSteps,
        textHistory,
        isPassed,
        isError,
    }
}
