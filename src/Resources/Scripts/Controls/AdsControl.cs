/*
 * Shows Unity Ads videos and limits how often they appear. Rewarded ads are limited by the time
 * since the last one, which is stored as a string in player prefs. Quest-start ads are gated first
 * by a persisted counter and then by an in-memory count that triggers the long ad. Every show goes
 * through one cached UnityAds component taken from the scripts container object, and its callbacks
 * send analytics events.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.GameObjects.Enums;
using Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Resources.Scripts.Controls {
    public class AdsControl : MonoBehaviour {
        private static UnityAds unityAds;
        /// <summary>
        /// Counts quest-start ads since the last long ad; it is kept only in memory, so it starts
        /// at 0 on each run.
        /// </summary>
        private static int adNumber;
        private const string SCRIPT_CONTAINER_NAME = "ScriptsContainter";

        public static bool rewardedAdIsAllowed(bool showInfoMessage = true) {
            string lastRewardedString = SaveLoader.getPlayerPrefString(PrefsEnum.LAST_REWARDED_AD_SHOWN_TIME);
            // A pref value of "false" means no rewarded ad has been recorded yet, so one is
            // allowed at once.
            if (lastRewardedString == "false") {
                return true;
            }
            DateTime lastAd = Convert.ToDateTime(lastRewardedString);
            // Whole seconds since the last rewarded ad, rounded down.
            int delta = Mathf.FloorToInt(HelpingUtil.doubleToFloat((DateTime.Now - lastAd).TotalSeconds));
            if (delta >= Settings.REWARDED_AD_RELOAD_TIME) {
                return true;
            }
            if (showInfoMessage) {
                // Shows the remaining wait; e.g. with a reload time of 300 s and a delta of 125,
                // 175 s remain and the text reads 02 мин 55 сек.
                TimeSpan time = TimeSpan.FromSeconds(Settings.REWARDED_AD_RELOAD_TIME - delta);
                MessageControl.showMessage("Рекламу можно будет посмотреть через:\n"
                                           + $"{time.Minutes:D2} мин {time.Seconds:D2} сек");
            }
            return false;
        }

        public static void showRewardedAds(UnityAction failed, UnityAction successed, bool forceShow = false) {
            // forceShow skips both the cooldown check and its info message.
            if (!forceShow && !rewardedAdIsAllowed()) {
                return;
            }
            UnityAds unityAds = getUnityAds();
            string placement = "rewardedVideo";
            unityAds.ShowAd(() => {
                    // The time is saved only in this first callback, which is also the one that
                    // calls successed, so the cooldown starts only on that path; failed is passed
                    // as the third callback.
                    SaveLoader.savePlayerPref(PrefsEnum.LAST_REWARDED_AD_SHOWN_TIME, DateTime.Now.ToString());
                    AnalyticsClient.sendEvent(EventEnum.REWARDED_AD, new Dictionary<string, string>() {
                        {"placement", placement}
                    });
                    successed.Invoke();
                }
                , () => {
                }
                , failed
                , placement);
        }

        /// <summary>
        /// Returns false and increments the stored counter until it reaches SHOW_ADD_AFTER; after
        /// that it always returns true, since nothing here resets the counter. Starting from a
        /// stored 0 with SHOW_ADD_AFTER 3, the first three calls return false.
        /// </summary>
        private static bool timeToAd() {
            int counter = SaveLoader.getPlayerPrefInt(PrefsEnum.ADS_COUNTER.ToString());
            if (counter < Settings.SHOW_ADD_AFTER) {
                counter++;
                SaveLoader.savePlayerPref(PrefsEnum.ADS_COUNTER.ToString(), counter);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Другая длинная реклама сначала перемешка, а потом статус
        /// Они не скипаются
        /// </summary>
        public static void showLongAd(string questName, string author) {
            string placement = "longAd";
            UnityAds unityAds = getUnityAds();
            unityAds.ShowAd(() => {
                    adNumber = 0;
                    AnalyticsClient.sendEvent(EventEnum.AD, new Dictionary<string, string>() {
                        {"questName", questName},
                        {"author", author},
                        {"placement", placement},
                        {"type", "1"}
                    });
                }
                , () => {
                    adNumber = 0;
                    AnalyticsClient.sendEvent(EventEnum.AD, new Dictionary<string, string>() {
                        {"questName", questName},
                        {"author", author},
                        {"placement", placement},
                        {"type", "12"}
                    });
                }
                , () => {
                }
                , placement);
        }

        public static void showStartQuestAd(string questName, string author) {
            if (!timeToAd()) {
                return;
            }
            // Counted only once timeToAd allows ads. The long ad is requested when the count
            // reaches SHOW_FULL_AD_COUNTER, and the first two callbacks of showLongAd reset it to
            // 0.
            adNumber++;
            if (adNumber >= Settings.SHOW_FULL_AD_COUNTER) {
                showLongAd(questName, author);
            }
        }

        /// <summary>
        /// Короткая реклама в виде перемешки
        /// Она скипается без награды
        /// </summary>
        public static void showSkippableAds(string questName, string author) {
            UnityAds unityAds = getUnityAds();
            string placement = "skipableAd";

            // Unlike showLongAd, this leaves adNumber unchanged.
            unityAds.ShowAd(() => {
                    AnalyticsClient.sendEvent(EventEnum.AD, new Dictionary<string, string>() {
                        {"questName", questName},
                        {"author", author},
                        {"placement", placement},
                        {"type", "2"}
                    });
                }
                , () => {
                    AnalyticsClient.sendEvent(EventEnum.AD, new Dictionary<string, string>() {
                        {"questName", questName},
                        {"author", author},
                        {"placement", placement},
                        {"type", "22"}
                    });
                }
                , () => {
                }
                , placement);
        }

        /// <summary>
        /// Caches the component in a static field after the first successful lookup; until then, a
        /// missing ScriptsContainter object or a missing UnityAds component throws an Exception.
        /// </summary>
        private static UnityAds getUnityAds() {
            if (unityAds != null) {
                return unityAds;
            }
            GameObject container = GameObject.Find(SCRIPT_CONTAINER_NAME);
            if (container == null) {
                throw new Exception("Can't find ScriptsContainter");
            }
            unityAds = (UnityAds) container.GetComponent(typeof(UnityAds));
            if (unityAds == null) {
                throw new Exception("UnityAds is not setted to ScriptsContainter");
            }
            return unityAds;
        }
    }
}
