using System.Collections.Generic;
using Assets.Resources.Scripts.Controls;

namespace Assets.Resources.Scripts.Utils
{
    public static class SecurityUtil
    {
        /// <summary>
        /// Reaction to detected tampering: reports INCOME_CHEATING with the reason and warns the
        /// player, as GameControl does for a cheated clock. The balance is left as it is.
        /// </summary>
        public static void hackReaction(string reason)
        {
            AnalyticsClient.sendEvent(EventEnum.INCOME_CHEATING, new Dictionary<string, string> {
                {"reason", reason}
            });
            MessageControl.showMessageBox("Обнаружено нарушение",
                "Внимание, была замечена подозрительная активность в приложении - зафиксирована накрутка игровых ресурсов. При повторном обнаружении подобной активности Вы будете исключены из рейтинга и будут предприняты меры ограничения доступа к игре.");
        }
    }
}
