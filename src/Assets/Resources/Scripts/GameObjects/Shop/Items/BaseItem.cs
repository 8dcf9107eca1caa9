/*
 * Base for one shop row. It holds the row's texts, its price, the value passed to the buy action
 * and an optional availability check. instantiate builds the row from Prefabs/ShopItem under the
 * parent ShopPanel, sets its height and texts, and then calls the subclass hooks setCostButton and
 * setItemImage, which need instance and parent to be set. dispose destroys the row.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.Shop.Items
{
    public abstract class BaseItem
    {
        protected string mainText;
        protected string secondaryText;
        protected float cost;
        protected int changingValue;
        protected GameObject instance;
        protected ShopPanel parent;
        /// <summary>
        /// Receives changingValue when a purchase is confirmed through invokeBuyAction.
        /// </summary>
        private readonly Action<int> buyAction;

        /// <summary>
        /// Optional availability test on changingValue; when it is null the item always counts as
        /// available.
        /// </summary>
        private readonly Func<int, bool> checking;
        private readonly Sprite butSprite;

        protected BaseItem(string mainText, string secondaryText, float cost, Action<int> buyAction,
            Func<int, bool> checking, int changingValue, Sprite butSprite)
        {
            this.mainText = mainText;
            this.secondaryText = secondaryText;
            this.cost = cost;
            this.changingValue = changingValue;
            this.buyAction = buyAction;
            this.checking = checking;
            this.butSprite = butSprite;
        }

        protected abstract void setItemImage();

        protected abstract void setCostButton(float cost, Sprite butSprite);

        protected void invokeBuyAction()
        {
            buyAction(changingValue);
        }

        public bool checkItemExistsCondition()
        {
            // Returns true with no check at all; otherwise the check decides, given changingValue.
            return checking == null || checking(changingValue);
        }

        public void instantiate(ShopPanel parent, float height)
        {
            instance = (GameObject) UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/ShopItem"), Vector3.zero,
                Quaternion.identity);
            this.parent = parent;
            instance.transform.SetParent(parent.getPanelObject().transform);
            // The height comes from the parent, so every row in a panel can be sized alike by the
            // layout.
            instance.GetComponent<LayoutElement>().preferredHeight = height;
            var instanceRect =
                instance.GetComponent<RectTransform>();
            instanceRect.anchoredPosition3D = Vector3.zero;
            instanceRect.localScale = Vector3.one;
            setText(mainText, secondaryText);
            // The hooks run last because they look up children of instance and, in subclasses, may
            // use parent.
            setCostButton(cost, butSprite);
            setItemImage();
        }


        public void dispose()
        {
            // Only the row's GameObject is destroyed; the item object itself can be instantiated
            // again.
            UnityEngine.Object.Destroy(instance);
        }

        private void setText(string mainText, string descrText)
        {
            //первый текст
            var mainTextLabel =
                instance.transform.Find("MainText").gameObject.GetComponent<Text>();
            mainTextLabel.text = mainText;
            //второй текст
            var secondaryTextLabel =
                instance.transform.Find("SecondaryText").gameObject.GetComponent<Text>();
            secondaryTextLabel.text = descrText;
        }
    }
}
