using Assets.Resources.Scripts.GameObjects.Shop;
using CompleteProject;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program {
    /// <summary>
    /// The shop, opened over the main screen. Each page has the Tab, Text and Panel that
    /// PageControl switches, and inside its Panel the list that ShopControl fills (AdPanel,
    /// InkPanel, MoneyPanel). PageControl starts first: ShopControl's Start opens the page through
    /// the tab listeners that PageControl's Start adds. The store packs use the main scene's
    /// Purchaser.
    /// </summary>
    private static void registerShopScene() {
        EngineHost.registerScene("ShopScene", () => {
            new GameObject("ShopCamera").AddComponent<Camera>();
            GameObject shop = make("Shop", typeof(Canvas));
            shop.transform.Find("ShopMoneyText").gameObject.AddComponent<Text>();
            shop.transform.Find("TimeProgress").gameObject.AddComponent<Image>();
            shop.transform.Find("BottleProgress").gameObject.AddComponent<Image>();
            PageControl pages = make("ShopScripts", typeof(PageControl), typeof(PlayerShopLearning),
                typeof(ShopControl)).GetComponent<PageControl>();
            pages.adPage = shopPage(shop, "AdControl", "AdPanel");
            pages.inkPage = shopPage(shop, "InkControl", "InkPanel");
            pages.moneyPage = shopPage(shop, "MoneyControl", "MoneyPanel");
        });
        // The tip overlay that MessageControl makes in each scene: it finds the overlay's panel
        // and text by name right after making it, so the prefab holds them (else the lookup
        // finds the copy made in an older scene, and the shop's tips show on the main screen).
        EngineHost.registerPrefab("Prefabs/CanvasMessage", overlay => {
            overlay.transform.Find("MessagePanel").gameObject.AddComponent<Image>();
            overlay.transform.Find("MessagePanel/MessageText").gameObject.AddComponent<Text>();
        });
    }

    /// <summary>A page of the shop: its tab, its label and its panel holding the item list.</summary>
    private static GameObject shopPage(GameObject shop, string name, string list) {
        Transform page = shop.transform.Find(name);
        page.Find("Tab").gameObject.AddComponent<Button>();
        page.Find("Text").gameObject.AddComponent<Text>();
        page.Find("Panel/" + list);
        return page.gameObject;
    }
}
