using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.Controls {
    /// <summary>
    /// Gives the player essence and shows the award panel (Prefabs/Award) over a parent; a click
    /// on the panel closes it.
    /// </summary>
    public static class AwardControl {
        public static void awardPlayer(string parentName, string text, int amount) {
            awardPlayer(GameObject.Find(parentName), text, amount);
        }

        /// <summary>
        /// The essence is added first, so a failure to show the panel does not lose the award.
        /// </summary>
        public static void awardPlayer(GameObject parent, string text, int amount) {
            GameControl.addMoney(amount);
            try {
                var award = (GameObject)Object.Instantiate(UnityEngine.Resources.Load(Settings.AWARD_PREFAB), Vector3.zero, Quaternion.identity);
                award.transform.SetParent(parent.transform);
                var rect = award.GetComponent<RectTransform>();
                rect.anchoredPosition3D = Vector3.zero;
                rect.offsetMin = rect.anchorMin = Vector2.zero;
                rect.offsetMax = rect.anchorMax = Vector2.one;
                rect.localScale = Vector3.one;
                award.transform.Find("Panel/Text").GetComponent<Text>().text = text;
                award.transform.Find("Panel/Amount").GetComponent<Text>().text = "+" + amount;
                award.GetComponent<Button>().onClick.AddListener(() => Object.Destroy(award));
            }
            catch (System.Exception ex) {
                SimpleLogger.Error("Award showing error. ", ex);
            }
        }

        /// <summary>
        /// Awards only while the flag is unset, then sets it.
        /// </summary>
        public static void awardPlayerOnce(string parentName, string text, int amount, PrefsEnum flag) {
            if (!SaveLoader.getPlayerPrefBool(flag)) {
                awardPlayer(parentName, text, amount);
                SaveLoader.savePlayerPref(flag, true);
            }
        }
    }
}
