/*
 * Lists discount-related shortcut functions, numbered 1 to 4, with Description labels and
 * ShortcutKeyPropery key texts. MemberLogin's key text is F9.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

public enum PreferentialShortcutKeyFuncType
{
    [Description("会员登录"), ShortcutKeyPropery(ShortcutKey = "F9")]
    MemberLogin = 1,
    [Description("整单手动打折"), ShortcutKeyPropery(ShortcutKey = "")]
    ManualDiscountOrder,
    [Description("促销活动"), ShortcutKeyPropery(ShortcutKey = "")]
    Promotion,
    [Description("抹零"), ShortcutKeyPropery(ShortcutKey = "")]
    RoundOff,
}
