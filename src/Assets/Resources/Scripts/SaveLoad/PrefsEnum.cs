namespace Assets.Resources.Scripts.SaveLoad
{
    /// <summary>
    /// PlayerPrefs keys: the member name (ToString) is the stored key, so renaming one loses saved
    /// values.
    /// </summary>
    public enum PrefsEnum
    {
        FIRST_START,
        TEXT_SIZE,
        MUSIC_VOLUME,
        SOUNDS_VOLUME,
        ADS_COUNTER,
        BOTTLE_SIZE,
        TIME_RELOAD,
        ADD_BLOCK,
        PLAYER_POSITION,
        SHOW_PLAYER_POSITION_CHANGES,
        LAST_PLAYED_VERSION,
        LAST_PLAYED_APP_VERSION,
        QUEST_STYLE,
        NICK,
        GENDER,
        PREFERRED_GENRE,
        PICTURE,
        START_QUEST_PASSED,
        USER_INFO_ALREADY_FORCED,
        USER_REGISTRATED,
        PURCHASING_PLAYER,
        PLAYER_ALREADY_RATE,
        LAST_REWARDED_AD_SHOWN_TIME,
        GOT_LOVE_BONUS,
        GOT_NEWYEAR_BONUS,
        BONUS_FROM_213_PAYED,
    }
}
