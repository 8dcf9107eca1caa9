/*
 * Sets the font size of the quest description text from player prefs and lets the player step it
 * up or down by 2 between 30 and 60, saving each new size.
 */
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;
using System;
using TMPro;
using UnityEngine;

namespace Resources.Scripts.QuestSettings
{
    public class QuestTextSizeSetting : MonoBehaviour
    {
        private const float TEXT_CHANGE_VELOCITY = 2;

        /// <summary>
        /// Found by name in Start with no null check; if it is missing, every later call throws
        /// inside its try and is only logged.
        /// </summary>
        private GameObject mainText;

        public static float MAX_TEXT_SIZE = 60;

        public static float MIN_TEXT_SIZE = 30;

        void Start()
        {
            mainText = GameObject.Find("Description Text");
            setPrefsTextSize();
        }

        private void setPrefsTextSize()
        {
            try
            {
                // A saved size below 30, including a stored 0 or negative value, is replaced by 45
                // and written back, so a saved 20 becomes 45. Sizes above 60 are applied as they
                // are; increasing then does nothing, and decreasing steps down by 2.
                var prefValue = SaveLoader.getPlayerPrefInt(PrefsEnum.TEXT_SIZE.ToString());
                if(prefValue < MIN_TEXT_SIZE)
                {
                    prefValue = 45;
                    SaveLoader.savePlayerPref(PrefsEnum.TEXT_SIZE.ToString(), prefValue);
                }
                mainText.GetComponent<TextMeshProUGUI>().fontSize = prefValue;
            }
            catch(Exception e)
            {
                SimpleLogger.Error("Error during setting text size.", e);
            }
        }

        public void fontSizeIncreased()
        {
            try
            {
                var textComponent = mainText.GetComponent<TextMeshProUGUI>();
                var currentFontSize = textComponent.fontSize;
                // The step stops at the maximum, so an odd size such as 59 becomes 60, not 61.
                if(currentFontSize < MAX_TEXT_SIZE)
                {
                    currentFontSize = Math.Min(currentFontSize + TEXT_CHANGE_VELOCITY, MAX_TEXT_SIZE);
                    textComponent.fontSize = currentFontSize;
                    // Stored as an int; a size reached from a whole saved value by steps of 2 and
                    // the 30 and 60 limits stays whole, so nothing is rounded away.
                    SaveLoader.savePlayerPref(PrefsEnum.TEXT_SIZE.ToString(), Convert.ToInt32(currentFontSize));
                }
            }
            catch(Exception e)
            {
                SimpleLogger.Error("Error during increasing text.", e);
            }
        }

        public void fontSizeDecreased()
        {
            try
            {
                var textComponent = mainText.GetComponent<TextMeshProUGUI>();
                var currentFontSize = textComponent.fontSize;
                // The step stops at the minimum, so 31 becomes 30, which the next load keeps.
                if (currentFontSize > MIN_TEXT_SIZE)
                {
                    currentFontSize = Math.Max(currentFontSize - TEXT_CHANGE_VELOCITY, MIN_TEXT_SIZE);
                    textComponent.fontSize = currentFontSize;
                    SaveLoader.savePlayerPref(PrefsEnum.TEXT_SIZE.ToString(), Convert.ToInt32(currentFontSize));
                }
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error during decrease text.", e);
            }
        }

    }
}
