namespace Assets.Resources.Scripts.GameObjects.Enums {
    /// <summary>
    /// Essence packs sold in the store; the member name is the store product id.
    /// </summary>
    public enum PurchaseItems {
        money1,
        money2,
        money3,
        money4,
        money5,
    }
}
