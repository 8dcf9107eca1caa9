// Stand-in for the Unity Ads service (UnityEngine.Advertisements): once initialized every
// placement is ready, and Show plays a blank ad to its end at once; the screen prints
// "ad <placement>: played to the end".
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement {
        private static bool initialized;

        public static void Initialize(string gameId, bool testMode = false) {
            initialized = true;
        }

        public static bool IsReady(string placementId) {
            return initialized;
        }

        /// <summary>Answers resultCallback(ShowResult.Finished) at once.</summary>
        public static void Show(string placementId, ShowOptions showOptions) {
            Console.WriteLine("ad " + placementId + ": played to the end");
            showOptions.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
