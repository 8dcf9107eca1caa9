using System;

namespace Assets.Resources.Scripts.Utils
{
    public static class ErrorUtil
    {
        /// <summary>
        /// Throws with the message when the object is missing (a destroyed object counts as
        /// missing).
        /// </summary>
        public static void isNotNull(UnityEngine.Object obj, string message)
        {
            if (obj == null)
            {
                throw new Exception(message);
            }
        }
    }
}
