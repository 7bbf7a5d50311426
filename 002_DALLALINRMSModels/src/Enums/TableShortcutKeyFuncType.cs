/*
 * Lists table-view shortcuts numbered 1 to 5. The first four name groups of tables by state and
 * use Ctrl plus a digit; the last finds tables by dish.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

public enum TableShortcutKeyFuncType
{
    [Description("全部桌台"), ShortcutKeyPropery(ShortcutKey = "Ctrl+1")]
    AllTable = 1,
    [Description("空闲桌台"), ShortcutKeyPropery(ShortcutKey = "Ctrl+2")]
    IdleDesk,
    [Description("未下单桌台"), ShortcutKeyPropery(ShortcutKey = "Ctrl+3")]
    UnorderedTable,
    [Description("已下单桌台"), ShortcutKeyPropery(ShortcutKey = "Ctrl+4")]
    OrderedTable,
    [Description("按菜找桌"), ShortcutKeyPropery(ShortcutKey = "Ctrl+A")]
    FindATableByDish
}
