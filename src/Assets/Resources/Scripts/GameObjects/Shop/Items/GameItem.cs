/*
 * Shop item that changes game values. Its image is loaded by the item name, and both the buy
 * button and the whole row open a confirmation dialog with the description and the cost text.
 * Confirming calls buttonBuyClicked, which checks the money, runs the buy action and, for a paid
 * item, charges the cost and sends an analytics event. getCostText builds the price text with the
 * right Russian plural.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Enums;
using Resources.Scripts.Server.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.Shop.Items
{
    /// <summary>
    /// Итемы, которые изменяют значения в игре
    /// </summary>
    public class GameItem : BaseItem
    {
        private readonly GameItems itemName;
        private readonly string description;

        /// <summary>
        /// The int cost is stored as a float in the base class, so it is always a whole number.
        /// </summary>
        public GameItem(string mainText, string secondaryText, string description, int cost, GameItems itemName,
            Func<int, bool> checking, Action<int> buyAction, int changingValue, Sprite butSprite)
            : base(mainText, secondaryText, cost, buyAction, checking, changingValue, butSprite)
        {
            this.itemName = itemName;
            this.description = description;
        }

        public GameItems getItemName()
        {
            return itemName;
        }

        protected override void setItemImage()
        {
            var image = instance.transform.Find("Image").gameObject.GetComponent<Image>();
            // The sprite path ends with the enum member's name.
            image.sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/Shop/ItemsImages/" + itemName);
        }

        private DialogBoxImageEnum getImageType()
        {
            // AdWatch gets the money image; every other item gets the item image.
            switch (itemName)
            {
                case GameItems.AdWatch:
                    return DialogBoxImageEnum.MONEY;
                default:
                    return DialogBoxImageEnum.ITEM;
            }
        }

        /// <summary>
        /// The buy button and the row itself open the same dialog. A cost of 0 shows FREE on the
        /// button and adds no cost text to the dialog.
        /// </summary>
        protected override void setCostButton(float cost, Sprite butSprite)
        {
            //Кнопка для покупки
            var button = instance.transform.Find("BuyButton").gameObject.GetComponent<Button>();
            //действие при нажатии на кнопку покупки
            button.onClick.AddListener(() => MessageControl.showDialog("Подтверждение",
                description + getCostText(cost), buttonBuyClicked, getImageType()));
            //добавляем действие на кнопку
            instance.GetComponent<Button>().onClick.AddListener(() => MessageControl.showDialog("Подтверждение",
                description + getCostText(cost), buttonBuyClicked, getImageType()));
            //достаем костный фон
            var image = instance.transform.Find("BuyButton").gameObject.GetComponent<Image>();
            //устанаввливаем спрайт фона
            image.sprite = butSprite;
            //достаем надпись, отображающую цену
            var costLabel = instance.transform.Find("BuyButton/Text").gameObject.GetComponent<Text>();
            //устанавливаем стоимость
            costLabel.text = cost == 0 ? "FREE" : Convert.ToString(cost);
            costLabel.color = new Color(0.31f, 0.1f, 0.01f, 1f);
        }

        /// <summary>
        /// действие после нажатия на "yes" диалога
        /// </summary>
        private void buttonBuyClicked()
        {
            // With too little money the purchase stops, and the MoneyControl Tab button's click
            // handlers are invoked.
            if (cost > GameControl.getMoney())
            {
                MessageControl.showMessage("Недостаточно эссенции для покупки");
                GameObject.Find("MoneyControl").transform.Find("Tab").GetComponent<Button>().onClick
                    .Invoke();
                return;
            }
            // The buy action runs before the money is taken, and it runs for free items too.
            invokeBuyAction();
            if (cost != 0) //реклама задарма
            {
                // FloorToInt is exact here because costs come in as whole numbers.
                GameControl.addMoney(-Mathf.FloorToInt(cost));

                ShopControl.updateMoneyText();

                MessageControl.showMessage("Поздравляем с покупкой!");
                // After a paid purchase the parent panel re-evaluates its items' conditions.
                parent.recheckItemConditions();
                var eventData = new Dictionary<string, string>();
                eventData.Add("item", itemName.ToString());
                eventData.Add("money", cost.ToString());
                AnalyticsClient.sendEvent(EventEnum.SHOPPING, eventData);
            }
        }

        private static string getCostText(float cost)
        {
            if (cost == 0)
            {
                // Free items add no price text to the dialog.
                return string.Empty;
            }
            // Chooses the Russian plural form from the last digit: 1 gives эссенция, 2 to 4 give
            // эссенции, others эссенций. A number ending in 10 to 19 (e.g. 12, 113) counts as
            // digit 0, so it gets эссенций.
            var digit = Mathf.CeilToInt(cost) % 100 / 10 == 1 ? 0 : Mathf.CeilToInt(cost) % 10;
            // Examples: 21 gives digit 1 and эссенция, 24 gives 4 and эссенции, 113 gives 0 and
            // эссенций, 25 gives 5 and эссенций.
            var accumulatedStr = " Стоимость " + cost;

            if (digit == 1 && cost != 11)
            {
                accumulatedStr += " эссенция";
            }
            else if (digit >= 2 && digit <= 4)
            {
                accumulatedStr += " эссенции";
            }
            else
            {
                accumulatedStr += " эссенций";
            }

            return accumulatedStr;
        }
    }
}
