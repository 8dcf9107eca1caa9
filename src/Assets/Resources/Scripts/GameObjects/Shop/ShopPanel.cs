/*
 * Holds the items for one shop tab and builds their views inside the given panel object. Items are
 * added first, then instantiateAll creates only the items whose exists condition holds.
 * recheckItemConditions later disposes of the items whose condition no longer holds; it does not
 * create new ones. Game items use the yellow buy sprite, while real-money items use the green one
 * and the scene's Purchaser.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.Shop.Items;
using Assets.Resources.Scripts.Utils;
using CompleteProject;
using UnityEngine;

namespace Assets.Resources.Scripts.GameObjects.Shop
{
    public class ShopPanel
    {
        private readonly GameObject instance;
        private readonly float itemHeight;
        private readonly List<BaseItem> items;
        private readonly Sprite gameItemSprite;
        private readonly Sprite purchaseSprite;

        private readonly Purchaser purchaser;

        public ShopPanel(GameObject panel, float itemHeight)
        {
            instance = panel;
            this.itemHeight = itemHeight;
            items = new List<BaseItem>();
            gameItemSprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/Shop/button_buy_yellow");
            purchaseSprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/Shop/button_buy_green");
            // Looks up the Purchaser in the scene once per panel and hands it to each purchase
            // item.
            purchaser = UnityEngine.Object.FindObjectOfType<Purchaser>();
        }

        public void instantiateAll()
        {
            foreach (var item in items)
            {
                if(item.checkItemExistsCondition()) {item.instantiate(this, itemHeight);}
            }
        }

        public void recheckItemConditions()
        {
            foreach (var item in items)
            {
                if(!item.checkItemExistsCondition()) {item.dispose();}
            }
        }

        public void addGameItem(string mainText, string secondaryText, string description, int cost,
            GameItems itemName, Func<int, bool> checking, Action<int> buyAction, int changingValue)
        {
            items.Add(new GameItem(mainText, secondaryText, description, cost, itemName, checking, buyAction,
                changingValue, gameItemSprite));
        }

        /// <summary>
        /// Reads the price, currency, title and description from Purchaser. If any lookup throws,
        /// the product is skipped. The failure is logged unless its message contains "not
        /// defined!".
        /// </summary>
        public void addPurchaseItem(PurchaseItems itemName)
        {
            try
            {
                var cost = Purchaser.getItemCost(itemName);
                var currency = Purchaser.getCurrency(itemName);
                var title = Purchaser.getProductTitle(itemName);
                var descr = Purchaser.getProductDescr(itemName);
                items.Add(new PurchaseItem(purchaser, title, descr, cost, itemName, purchaseSprite, currency));
            }
            catch (Exception e)
            {
                if (e.Message != null && !e.Message.Contains("not defined!"))
                {
                    SimpleLogger.Error("Error: " + e.Message);
                }
            }
        }

        // ReSharper disable once UnusedMember.Global
        public GameObject getPanelObject()
        {
            return instance;
        }
    }
}
