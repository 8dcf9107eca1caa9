/*
 * Builds a rating popup from the Prefabs/RatePanel resource, stretches it over the given parent,
 * sets its title and wires its two buttons. Both the OK button and the close button pass the
 * static StarHighlighter.rating to their own callback and then destroy the popup. Any exception,
 * including the one raised for a null parent, is logged and not passed on to the caller.
 */
using System;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.Rating.RateUsWindow
{
    public class ChooseRatingWindow : MonoBehaviour
    {
        public static void requestPlayerToRate(GameObject parent, string title, Action<int> callBackOnClicked,
            Action<int> callBackSkipClicked)
        {
            try
            {
                if (parent == null)
                {
                    throw new Exception("Parent is null! For title: " + title);
                }

                var instance = (GameObject) Instantiate(UnityEngine.Resources.Load("Prefabs/RatePanel"),
                    Vector3.zero, Quaternion.identity);
                instance.transform.SetParent(parent.transform);
                var instanceRect = instance.GetComponent<RectTransform>();
                instanceRect.anchoredPosition3D = Vector3.zero;
                // Zero offsets with anchors from 0 to 1 make the panel fill the parent's rect
                // exactly, whatever the parent's size.
                instanceRect.offsetMin = instanceRect.anchorMin = Vector2.zero;
                instanceRect.offsetMax = instanceRect.anchorMax = Vector2.one;
                instanceRect.localScale = Vector3.one;
                // The three setters find children by fixed paths, so they must run after the
                // instance exists; a missing child throws and is caught by the outer handler.
                setTitle(instance, title);
                setOkButton(instance, callBackOnClicked);
                setCloseButton(instance, callBackSkipClicked);
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error in showing set rating panel: " + e.Message);
            }
        }

        private static void setTitle(GameObject instance, string title)
        {
            var titleText = instance.transform.Find("Panel/Title").gameObject.GetComponent<Text>();
            titleText.text = title;
        }

        private static void setOkButton(GameObject instance, Action<int> callBack)
        {
            var button = instance.transform.Find("Panel/ButtonOk").gameObject.GetComponent<Button>();
            // The rating is read when the click happens, not when the button is set up, so it
            // reflects the last star chosen; it stays -1 if StarHighlighter.Start ran and no star
            // was picked.
            button.onClick.AddListener(() => callBack.Invoke(StarHighlighter.rating));
            button.onClick.AddListener(() => Destroy(instance));
        }

        private static void setCloseButton(GameObject instance, Action<int> callBack)
        {
            // The close button is looked up at the prefab root, not under Panel like the title and
            // OK button.
            var button = instance.transform.Find("ButtonClose").gameObject.GetComponent<Button>();
            // The skip callback also receives the current rating, so the caller must tell the two
            // cases apart by which callback fired.
            button.onClick.AddListener(() => callBack.Invoke(StarHighlighter.rating));
            button.onClick.AddListener(() => Destroy(instance));
        }
    }
}
