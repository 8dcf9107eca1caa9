/*
 * Keeps the screen awake while the player presses keys or touches the screen, and hands screen
 * sleep back to the system setting after UNSLEEP_TIME seconds without input.
 */
using UnityEngine;
using Assets.Resources.Scripts.Utils;

namespace Assets.Resources.Scripts.GameObjects.InterfaceShortScripts
{
    public class SleepSettingControl : MonoBehaviour
    {
        /// <summary>
        /// The default is 7 * 60 = 420 seconds; because this is a public field, a value set in the
        /// inspector can replace it.
        /// </summary>
        public float UNSLEEP_TIME = 7 * 60f;

        private float timeLeft;
        private bool sleepAsSettingsMode;

        void Start()
        {
            timeLeft = UNSLEEP_TIME;
            sleepAsSettingsMode = true;
        }

        void Update()
        {
            if (Input.anyKey)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                timeLeft = UNSLEEP_TIME;
                sleepAsSettingsMode = false;
                SimpleLogger.Log(Assets.Resources.Scripts.Utils.LogType.TRACE_DEBUG, "never sleep mode");
            }
            else
            {
                // No countdown runs until the first input after start or after the last timeout,
                // so the system setting is restored once rather than every frame.
                if (sleepAsSettingsMode)
                {
                    return;
                }

                timeLeft -= Time.deltaTime;

                if (timeLeft <= 0)
                {
                    timeLeft = UNSLEEP_TIME;
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                    sleepAsSettingsMode = true;
                    SimpleLogger.Log(Assets.Resources.Scripts.Utils.LogType.TRACE_DEBUG, "settings sleep mode");
                }
            }
        }
    }
}
