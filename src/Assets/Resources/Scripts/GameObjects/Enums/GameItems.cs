namespace Assets.Resources.Scripts.GameObjects.Enums {
    /// <summary>
    /// Shop items bought with essence; the member name names the item's sprite and its analytics
    /// value.
    /// </summary>
    public enum GameItems {
        AdWatch,
        adBlock,
        MegaBundle,
        Ink3,
        Ink6,
        Ink8,
        TimeCut2,
        TimeCut4,
        TimeCut6,
        BottleSize1,
        BottleSize2,
        BottleSize3,
        Bundle1,
        Bundle2,
        Bundle3,
    }
}
