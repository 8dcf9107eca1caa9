/// <summary>
/// Analytics events; the member name is the event name sent to the server. Some callers send an
/// event by its number, so the positions are fixed: 0, 1, 5, 9, 11, 15 and 19.
/// </summary>
public enum EventEnum
{
    QUEST_STARTED,              // 0
    QUEST_PASSED,               // 1
    SHOPPING,
    AD,
    SESSION,
    QUEST_RATED,                // 5
    ERROR,
    SXSEND_EVENTS_ERROR,
    INCOME_CHEATING,
    IN_APP_PURCHASE,            // 9: essence bought in the store
    INCORRECT_IN_APP_PURCHASE,
    SCENARIO_PURCHASE,          // 11: a paid scenario bought with essence
    REWARDED_AD,
    QUEST_ERROR_REPORT,
    USE_AD_LAST_FORK,
    QUEST_ERROR,                // 15
    player_info_set,
    version_updated,
    start_quest_answer,
    rate_us,                    // 19: the answer to the rate-us offer
    user_info,
    start_quest_repeat,
}
