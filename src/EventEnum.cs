/// <summary>
/// Analytics events; the member name is the event name sent to the server.
/// </summary>
public enum EventEnum
{
    QUEST_STARTED,
    QUEST_PASSED,
    SHOPPING,
    AD,
    SESSION,
    QUEST_RATED,
    ERROR,
    SXSEND_EVENTS_ERROR,
    INCOME_CHEATING,
    IN_APP_PURCHASE,            // essence bought in the store
    INCORRECT_IN_APP_PURCHASE,
    SCENARIO_PURCHASE,          // a paid scenario bought with essence
    REWARDED_AD,
    QUEST_ERROR_REPORT,
    USE_AD_LAST_FORK,
    QUEST_ERROR,
    player_info_set,
    version_updated,
    start_quest_answer,
    rate_us,                    // the answer to the rate-us offer
    user_info,
    start_quest_repeat,
}
