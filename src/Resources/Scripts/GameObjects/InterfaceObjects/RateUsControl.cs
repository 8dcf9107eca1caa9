/*
 * Offers a rating prompt once the score reaches 450 and the player has not yet rated or declined.
 * showOffer instantiates the RateUs prefab over a named parent, disables that parent's CanvasGroup
 * so only the prompt responds, and wires three buttons. Closing only removes the prompt. Declining
 * and rating both store the already-rated pref, which ends the offers; rating also opens the store
 * page, awards the player and reports to analytics.
 */
using Assets.Resources.Scripts;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Utils;
using Assets.Resources.Scripts.SaveLoad;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Resources.Scripts.Server.Analytics;

namespace Resources.Scripts.GameObjects.InterfaceObjects
{
    public class RateUsControl : MonoBehaviour
    {
        private const int SCORE_LIMIT_TO_OFFER_RATEUS = 450;
        /// <summary>
        /// Holds the prompt currently shown; dispose reads its parent to restore interactivity.
        /// </summary>
        private static GameObject instance;
        private const string RATE_URL = "https://store.example/apps/details?id=com.example.storygame";

        public static bool isTimeToOfferRateUs()
        {
            // The stored flag wins over the score: a player who rated or declined is never offered
            // again.
            if (SaveLoader.getPlayerPrefBool(PrefsEnum.PLAYER_ALREADY_RATE))
            {
                return false;
            }

            // A score of 450 qualifies; 449 does not.
            if (GameControl.getScore() >= SCORE_LIMIT_TO_OFFER_RATEUS)
            {
                return true;
            }

            return false;
        }

        public static void showOffer(string parentName)
        {
            GameObject parent = GameObject.Find(parentName);
            if (parent == null)
            {
                SimpleLogger.Error("Can't find parent object for rate us offer: " + parentName);
                return;
            }
            // The parent must carry a CanvasGroup; dispose re-enables the same group through the
            // prompt's transform parent.
            parent.GetComponent<CanvasGroup>().interactable = false;

            instance = Instantiate(UnityEngine.Resources.Load("Prefabs/RateUs"), Vector3.zero, Quaternion.identity) as GameObject;

            instance.transform.SetParent(parent.transform);

            RectTransform instanceTransform = instance.GetComponent<RectTransform>();
            instanceTransform.anchoredPosition3D = Vector3.zero;
            instanceTransform.localScale = Vector3.one;
            // Anchors at 0 and 1 with zero offsets make the prompt fill the parent exactly.
            instanceTransform.anchorMin = Vector2.zero;
            instanceTransform.anchorMax = Vector2.one;
            instanceTransform.offsetMin = Vector2.zero;
            instanceTransform.offsetMax = Vector2.zero;

            // These run after instance is assigned, because each setter looks up its button under
            // it.
            setRateLaterButton();
            setRateNeverButton();
            setRateButton(parent);
        }

        private static void dispose()
        {
            if (instance != null)
            {
                // Restores the parent's input before destroying the prompt. The close button does
                // only this and saves nothing, so the offer can appear again.
                instance.transform.parent.GetComponent<CanvasGroup>().interactable = true;
                Destroy(instance);
            }
        }

        private static void setRateLaterButton()
        {
            try
            {
                // A failed lookup is logged and leaves only that button unwired; the other setters
                // still run.
                Button closeButton = instance.transform.Find("Panel/PanelTitle/Image").gameObject.GetComponent<Button>();
                closeButton.onClick.AddListener(dispose);
            }
            catch (Exception ex)
            {
                SimpleLogger.Error("Error during inialization button. ", ex);
            }
        }

        private static void setRateNeverButton()
        {
            try
            {
                Button neverButton = instance.transform.Find("Panel/PanelButtons/ButtonNo/Text").gameObject.GetComponent<Button>();
                neverButton.onClick.AddListener(delegate
                {
                    // Declining sets the same pref as rating, so both end the offers for good.
                    SaveLoader.savePlayerPref(PrefsEnum.PLAYER_ALREADY_RATE, true);

                    var eventData = new Dictionary<string, string>();
                    eventData.Add("action", "never");
                    AnalyticsClient.sendEvent(EventEnum.rate_us, eventData);

                    dispose();
                });
            }
            catch (Exception ex)
            {
                SimpleLogger.Error("Error during inialization button. ", ex);
            }
        }

        private static void setRateButton(GameObject parent)
        {
            try
            {
                Button rateButton = instance.transform.Find("Panel/PanelButtons/ButtonYes/Text").gameObject.GetComponent<Button>();
                rateButton.onClick.AddListener(delegate
                {
                    Application.OpenURL(RATE_URL);
                    SaveLoader.savePlayerPref(PrefsEnum.PLAYER_ALREADY_RATE, true);
                    dispose();

                    // The award goes to the parent captured when the offer was shown, after
                    // dispose has been called.
                    AwardControl.awardPlayer(parent, "Спасибо за Ваш отзыв, он очень важен для нас!", 30);

                    var eventData = new Dictionary<string, string>();
                    eventData.Add("action", "rated");
                    AnalyticsClient.sendEvent(EventEnum.rate_us, eventData);
                });
            }
            catch (Exception ex)
            {
                SimpleLogger.Error("Error during inialization button. ", ex);
            }
        }
    }
}
