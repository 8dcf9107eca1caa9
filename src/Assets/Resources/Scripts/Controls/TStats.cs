namespace Assets.Resources.Scripts.Controls {
    /// <summary>
    /// Player stats that StatModifier checks and changes by name.
    /// </summary>
    public enum TStats {
        Strength,
    }
}
