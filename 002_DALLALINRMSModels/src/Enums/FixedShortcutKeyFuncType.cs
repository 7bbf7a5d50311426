/*
 * Lists the fixed shortcut keys, numbered 1 to 8 in declaration order. Each has a Description
 * label and a ShortcutKeyPropery key text.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

public enum FixedShortcutKeyFuncType
{
    /// <summary>
    /// Its key text describes holding Ctrl down rather than pressing a key combination.
    /// </summary>
    [Description("查看当前页快捷键"), ShortcutKeyPropery(ShortcutKey = "长按Ctrl")]
    ViewCurrentPage = 1,
    [Description("快捷键帮助"), ShortcutKeyPropery(ShortcutKey = "Ctrl+H")]
    Help,
    [Description("弹窗确认"), ShortcutKeyPropery(ShortcutKey = "Enter")]
    PopUpConfirmation,
    [Description("弹窗关闭"), ShortcutKeyPropery(ShortcutKey = "Esc")]
    PopupClosed,
    /// <summary>
    /// A key text with a slash lists alternative keys for the same function.
    /// </summary>
    [Description("切换分类"), ShortcutKeyPropery(ShortcutKey = "Tab/Shift+Tab")]
    SwitchType,
    [Description("切换选中"), ShortcutKeyPropery(ShortcutKey = "↑/↓")]
    SwitchSelected,
    [Description("数量加减"), ShortcutKeyPropery(ShortcutKey = "+/-(或Ctrl+↑/Ctrl+↓)")]
    QuantityModify,
    [Description("删除购物车"), ShortcutKeyPropery(ShortcutKey = "Delete")]
    DelDish
}
