using System;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;

namespace Resources.Scripts.Updates.UpdateGame
{
    /// <summary>
    /// Run after loading: brings the loaded state within Settings' limits.
    /// </summary>
    public static class GameLogicUpdater
    {
        public static void runGameLogicUpdate()
        {
            Settings.inkBottleNum = Math.Min(Math.Max(Settings.inkBottleNum, Settings.MIN_INK_BOTTLE_NUM), Settings.MAX_INK_BOTTLE_NUM);
            SaveLoader.savePlayerPref(PrefsEnum.BOTTLE_SIZE.ToString(), Settings.inkBottleNum);
            Settings.inkReloadTimeSeconds = Math.Min(Math.Max(Settings.inkReloadTimeSeconds, Settings.MIN_INK_RELOAD_TIME_SECONDS), Settings.MAX_INK_RELOAD_TIME_SECONDS);
            SaveLoader.savePlayerPref(PrefsEnum.TIME_RELOAD.ToString(), Settings.inkReloadTimeSeconds);
            // The ink label was written with the bottle size read before the limits.
            GameControl.addInk(0, false);
            // Balances no honest play reaches are taken away, and the player is warned (reason "1";
            // HackSecureObject reports "2", a cheated clock "3"). A player who bought essence may hold more.
            if (SaveLoader.getPlayerPrefBool(PrefsEnum.PURCHASING_PLAYER))
            {
                return;
            }
            bool cut = false;
            if (GameControl.getMoney() > Settings.CUT_HACKERS_MONEY_AMOUNT)
            {
                GameControl.releaseMoney();
                cut = true;
            }
            if (GameControl.getInk() > Settings.CUT_HACKERS_INK_AMOUNT)
            {
                GameControl.releseInk();
                cut = true;
            }
            if (cut)
            {
                SecurityUtil.hackReaction("1");
            }
        }
    }
}
