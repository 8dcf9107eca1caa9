/*
 * Lists dialog box image kinds. EMPTY is 0, so an unset field defaults to it.
 */
namespace Resources.Scripts.Server.Analytics {
    public enum DialogBoxImageEnum {
        EMPTY,
        INK,
        TIME,
        MONEY,
        ITEM,
    }
}
