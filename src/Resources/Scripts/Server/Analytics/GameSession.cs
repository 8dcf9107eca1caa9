/*
 * Records when the app gains focus. On focus loss or quit, it queues a SESSION event through
 * AnalyticsClient.sendEvent with that start time and the current time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Resources.Scripts.Server.Analytics
{
    public class GameSession : MonoBehaviour
    {
        /// <summary>
        /// Local time; it stays DateTime.MinValue until the first focus gain, so a session event
        /// sent before then carries that value as its start.
        /// </summary>
        public static DateTime startSessionTime;

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                sendSessionEvent();
            }
            else
            {
                startSessionTime = DateTime.Now;
            }
        }

        private void OnApplicationQuit()
        {
            sendSessionEvent();
        }

        private static void sendSessionEvent()
        {
            AnalyticsClient.sendEvent(EventEnum.SESSION, new Dictionary<string, string>
            {
                {"start", startSessionTime.ToString(CultureInfo.InvariantCulture)},
                {"end", (DateTime.Now).ToString(CultureInfo.InvariantCulture)}
            });
        }
    }
}
