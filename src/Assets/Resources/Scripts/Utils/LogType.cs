/*
 * Names log categories. Members take implicit values in declaration order, so EVENTS is 0 and is
 * the default.
 */
namespace Assets.Resources.Scripts.Utils {
    public enum LogType {
        EVENTS,
        SCORE,
        QUESTS,
        ALL,
        SAVE_LOAD,
        UI_DEBUG,
        TRACE_DEBUG,
        ERRORS,
    }
}
