/*
 * Counts down to the next ink refill and shows the time left as hours, minutes and seconds. Every
 * physics step subtracts the fixed step from a static counter; at zero, one ink is added and the
 * counter restarts from Settings.inkReloadTimeSeconds. inksReachedLimit(true) stops the countdown,
 * resets it to the full reload time, blanks the text and makes setSecondsLeft ignore values until
 * it is called with false.
 */
using System;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.InterfaceShortScripts
{
    /// <summary>
    /// Класс отвечает за обработку события тикающих часов
    /// </summary>
    public class Timer : MonoBehaviour
    {
        private static bool limitReached;
        private static Text text;
        private static float secondsLeft;

        public static float getSecondsLeft()
        {
            return secondsLeft;
        }

        public static void setSecondsLeft(float value)
        {
            if (!limitReached)
            {
                secondsLeft = value;
            }
        }

        /// <summary>
        /// Чернил достигло предельного значения
        /// </summary>
        /// <param name="reached">Флаг: Достигнут/не достигнут предел чернил</param>
        public static void inksReachedLimit(bool reached)
        {
            try
            {
                limitReached = reached;

                if (reached)
                {
                    secondsLeft = Settings.inkReloadTimeSeconds;
                    // text is assigned in Start, so a call before Start throws here, and the
                    // exception is logged as critical.
                    text.text = string.Empty;
                }
            }
            catch(Exception ex)
            {
                SimpleLogger.CriticalError(ex);
            }
        }

        void Start()
        {
            text = GetComponent<Text>();
        }

        void FixedUpdate()
        {
            if (limitReached)
            {
                return;
            }

            secondsLeft -= Time.fixedDeltaTime;
            updateTime(secondsLeft);

            if (secondsLeft <= 0)
            {
                GameControl.addInk(1, false);
                secondsLeft = Settings.inkReloadTimeSeconds;
            }
        }

        /// <summary>
        /// Обновить время 
        /// </summary>
        /// <param name="seconds">Секунды</param>
        private void updateTime(float seconds)
        {
            if (seconds > 0)
            {
                // 3725 seconds shows as 01:02:05; zero or below leaves the last value on screen.
                TimeSpan t = TimeSpan.FromSeconds(seconds);
                text.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
            }
        }

    }
}
