using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Resources.Scripts.Server;

namespace Assets.Resources.Scripts.Utils
{
    /// <summary>
    /// updateInternetStatus starts a check and returns at once; the check is true when the game's
    /// server answers (any status) within checkDelay seconds.
    /// </summary>
    public static class InternetChecker
    {
        private static readonly HttpClient client = new HttpClient();
        private static Task<bool> lastCheck = Task.FromResult(false);

        /// <summary>
        /// The result of the last check; read before that check ends, it waits for it (at most its
        /// checkDelay), so the answer does not depend on how fast frames run.
        /// </summary>
        public static bool internetAvailable
        {
            get { return lastCheck.Result; }
        }

        public static void updateInternetStatus(float checkDelay)
        {
            lastCheck = serverAnswers(checkDelay);
        }

        private static async Task<bool> serverAnswers(float checkDelay)
        {
            try
            {
                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(checkDelay)))
                using (await client.GetAsync(ServerSettings.SERVER_URL, timeout.Token).ConfigureAwait(false))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleLogger.Log(LogType.EVENTS, "Server not reached: " + ex.Message);
                return false;
            }
        }
    }
}
