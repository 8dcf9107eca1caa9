/*
 * Gathers game-wide values in Settings: Resources prefab and folder paths, ad and ink limits, the
 * attempt cap and a few mutable static fields. StartQuestTextSource hands out a fixed list of
 * start-quest lines, one per call, and reset rewinds it to the start. Both classes keep their data
 * in static members, so every reader in the program shares the same values.
 */
using System.Collections.Generic;
using Assets.Resources.Scripts.Utils;

namespace Assets.Resources.Scripts.Sources
{
    public class Settings
    {
        public const string PLAYER_INFO_PREFAB = "Prefabs/PlayerInfo";
        public const string QUEST_PREFAB = "Prefabs/Quest";
        public const string LOADING_SCREEN_PREFUB = "Prefabs/LoadingScreen";
        public const string SET_RATING_PREFAB = "Prefabs/RatePanel";
        public const string QUEST_PLAYER_PROFILE = "Prefabs/PlayerProfile";
        public const string QUEST_PLAYER_STAT = "Prefabs/PlayerStat";
        public const string SHOP_ITEM_PREFAB = "Prefabs/ShopItem";
        public const string TIPS_PREFAB = "Prefabs/TipsPanel";

        /// <summary>
        /// These two paths end in an underscore, unlike the other prefab paths.
        /// </summary>
        public const string ACTION_BUTTON_PREFAB = "Prefabs/QuestStyle/ActionButton_";
        public const string ITEM_PREFAB = "Prefabs/QuestStyle/Item_";

        public const string DIALOGBOX_PREFAB = "Prefabs/CanvasDialogBox";
        public const string MESSAGE_PREFAB = "Prefabs/CanvasMessage";

        public const string AWARD_PREFAB = "Prefabs/Award";
        public const string ENTER_NAME_PREFAB = "Prefabs/PanelEnterNickName";
        public const string ICON_AWARD_PREFAB = "Prefabs/IconAward";
        public const string RATE_US_PREFAB = "Prefabs/RateUs";

        /// <summary>
        /// The folder paths end with a slash, while QUEST_BCKGR_IMG names a single resource.
        /// </summary>
        public const string PATH_SCENARIO_IMAGES = "Images/Interface/MainScreen/ScenarioBackgrounds/";
        public const string PATH_QUEST_IMAGES = "Images/Interface/MainScreen/Quest/";
        public const string PATH_MUSIC_BACKGROUNDS = "Sound/QuestBackground/";
        public const string PATH_SHOP_ITEMS_IMAGES = "Images/Interface/Shop/ItemsImages/";
        public const string PATH_PLAYERS_ICONS = "Images/Interface/RatingScene/PlayerIcons/";
        public const string QUEST_BCKGR_IMG = "Images/Interface/QuestScreen/main_text_bkgr";
        public const string PATH_CHANGE_STYLE_IMG = "Images/Interface/QuestScreen/";

        /// <summary>
        /// A mutable static that starts at 0 and is shared by all code that reads or writes it.
        /// </summary>
        public static int inkBottleNum = 0;

        public const float QUEST_SIZE = 0.1486f;

        /// <summary>
        /// ScoreCalculator.getScore caps attempts at this; its (11 - attempts) / 10.0f assumes 10, so
        /// if this changes, that has to change with it.
        /// </summary>
        public const int MAX_ATTEMPTS = 10;

        public const int SHOW_ADD_AFTER = 5;
        public const int SHOW_FULL_AD_COUNTER = 2;

        public const int REWARDED_AD_RELOAD_TIME = 1800;
        public const int LOAD_LAST_FORK_COST_LIMIT = 30;
        public const int AD_COST_LIMIT = 8;

        public const int MAX_INK_BOTTLE_NUM = 20;
        public const int MIN_INK_BOTTLE_NUM = 5;
        /// <summary>
        /// Neither const nor initialised here, so it stays 0 until some code assigns it.
        /// </summary>
        public static int inkReloadTimeSeconds;
        public const int MIN_INK_RELOAD_TIME_SECONDS = 1800;
        public const int MAX_INK_RELOAD_TIME_SECONDS = 7200;

        public const int CUT_HACKERS_MONEY_AMOUNT = 3000;
        public const int CUT_HACKERS_INK_AMOUNT = 500;
        /// <summary>
        /// Defaults to false until some code sets it.
        /// </summary>
        public static bool adBlocked;
    }

    public class StartQuestTextSource
    {
        /// <summary>
        /// Position of the last returned line; -1 means nothing has been returned yet. Because it
        /// is static, every caller shares one position.
        /// </summary>
        static int index = -1;

        static List<string> textList = new List<string>
        {
            "Что происходит?",
            "Ничего не вижу... Почему так темно?",
            "И что это был за свет? Неужели...",
            "НЕУЖЕЛИ ЭТО СМЕРТЬ?",
            "НЕТ, НЕТ, НЕТ!!! Почему?",
            "Я хочу выбраться! Кто-нибудь!",
            "что?... кажется что-то происходит..."
        };
        /// <summary>
        /// Empty. All state is static, so creating an instance changes nothing.
        /// </summary>
        public StartQuestTextSource()
        {
        }

        public static void reset()
        {
            index = -1;
        }

        /// <summary>
        /// Advances and returns the next line: the first call returns entry 0 and the seventh
        /// returns entry 6. From the eighth call on it returns an empty string, until reset sets
        /// index back to -1.
        /// </summary>
        public static string getNextText() {

            if (index < textList.Count - 1)
            {
                index++;
                return textList[index];
            }
            return string.Empty;
        }

    }
}
