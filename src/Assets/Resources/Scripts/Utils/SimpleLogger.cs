/*
 * Every method writes through Unity's Debug, and errors go through LogError; only the typed Log
 * overload consults the shared filter list, and the CriticalError overloads add a "CRITICAL: "
 * prefix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Resources.Scripts.Utils
{
    /// <summary>
    /// Logging through Debug: typed messages are written only when their type (or ALL) is in
    /// activeLogs; errors are always written.
    /// </summary>
    public static class SimpleLogger
    {
        /// <summary>
        /// Public and mutable, so callers can change the filter at run time; a type missing here is
        /// dropped unless ALL is added.
        /// </summary>
        public static List<LogType> activeLogs = new List<LogType> { LogType.EVENTS, LogType.SCORE, LogType.ERRORS };

        public static void Log(LogType type, string message)
        {
            if (activeLogs.Contains(type) || activeLogs.Contains(LogType.ALL))
            {
                // The type name leads the line, e.g. "EVENTS: Server not reached: ...".
                Debug.Log(type + ": " + message);
            }
        }

        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void Error(string message)
        {
            Debug.LogError(message);
        }

        public static void Error(Exception ex)
        {
            Debug.LogError(ex.ToString());
        }

        /// <summary>
        /// Concatenating the exception uses its ToString, so the stack trace follows the message.
        /// </summary>
        public static void Error(string message, Exception ex)
        {
            Debug.LogError(message + " " + ex);
        }

        public static void CriticalError(Exception ex)
        {
            Debug.LogError("CRITICAL: " + ex);
        }

        public static void CriticalError(string message, Exception ex)
        {
            Debug.LogError("CRITICAL: " + message + " " + ex);
        }
    }
}
