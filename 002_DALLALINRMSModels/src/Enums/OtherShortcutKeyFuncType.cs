/*
 * Lists two ordering shortcuts, quick ordering and table ordering, numbered 1 and 2, each with a
 * key text.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

public enum OtherShortcutKeyFuncType
{
    [Description("快速点餐"), ShortcutKeyPropery(ShortcutKey = "Ctrl+K")]
    QuickOrder = 1,
    [Description("桌台点餐"), ShortcutKeyPropery(ShortcutKey = "Ctrl+Z")]
    TableOrder,
}
