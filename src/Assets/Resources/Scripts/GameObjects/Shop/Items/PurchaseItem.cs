/*
 * A shop entry for one real-money product. It keeps the product's enum value, a currency label and
 * the purchaser. It loads the item's picture by the enum value's name. It wires both the buy
 * button and the whole item to start a purchase of that product.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.Shop;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.Utils;
using CompleteProject;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.Shop.Items
{
    public class PurchaseItem : BaseItem
    {
        private readonly CompleteProject.Purchaser purchaser;
        private readonly PurchaseItems value;
        private readonly string currency;
        
        /// <summary>
        /// Only the text, cost and button sprite reach the base constructor; the other three base
        /// arguments are null, null and 0.
        /// </summary>
        public PurchaseItem(CompleteProject.Purchaser purchaser, string mainText, string secondaryText, float cost, PurchaseItems value, Sprite butSprite, string currency) : 
            base(mainText, secondaryText, cost, null, null, 0, butSprite)
        {
            this.value = value;
            this.currency = currency;

            this.purchaser = purchaser;
        }

        public string getItemName()
        {
            return this.value.ToString();
        }
        
        protected override void setItemImage()
        {
            var image = this.instance.transform.Find("Image").gameObject.GetComponent<Image>();
            // The sprite's file name is the enum value's name, so money2 loads
            // Images/Interface/Shop/ItemsImages/money2.
            image.sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/Shop/ItemsImages/" + this.value);
        }

        protected override void setCostButton(float cost, Sprite butSprite)
        {
            var buyButton = this.instance.transform.Find("BuyButton").gameObject.GetComponent<Button>();
            buyButton.onClick.AddListener(() => { this.purchaser.BuyConsumable(this.value); });
            // A second listener on the item's own Button means a tap anywhere on the item also
            // asks the purchaser to buy.
            this.instance.GetComponent<Button>().onClick.AddListener(() => { this.purchaser.BuyConsumable(this.value); });
            var butImage = this.instance.transform.Find("BuyButton").gameObject.GetComponent<Image>();
            butImage.sprite = butSprite;
            var buyCost = this.instance.transform.Find("BuyButton/Text").gameObject.GetComponent<Text>();
            // The cost uses default float formatting, so 99.5 with "₽" shows "99.5 ₽".
            buyCost.text = string.Format("{0} {1}", cost, this.currency);
            buyCost.color = new Color(0.28f, 0.25f, 0.28f, 1f);
        }
    }
}
