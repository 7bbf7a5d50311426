/*
 * Lists the checkout screen's shortcut functions. Each member has a Description label and a
 * ShortcutKey text set through the ShortcutKeyPropery attribute.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 结账快捷键功能类型
/// </summary>
public enum CheckoutShortcutKeyFuncType
{
    /// <summary>
    /// Numbering starts at 1 and each later member takes the next integer, so Order is 2 and
    /// PrintPreStatement is 9.
    /// </summary>
    [Description("唤起数量输入框"), ShortcutKeyPropery(ShortcutKey = "F12")]
    CallUpTheQuantityInputBox = 1,
    [Description("下单"), ShortcutKeyPropery(ShortcutKey = "F11")]
    Order,
    [Description("下单并结账"), ShortcutKeyPropery(ShortcutKey = "F10")]
    OrderAndCheckout,
    [Description("加菜"), ShortcutKeyPropery(ShortcutKey = "Ctrl+J")]
    AddDish,
    [Description("单品备注"), ShortcutKeyPropery(ShortcutKey = "Ctrl+B")]
    ItemRemark,
    [Description("整单备注"), ShortcutKeyPropery(ShortcutKey = "Ctrl+Shift+B")]
    FullOrderRemark,
    [Description("人数修改"), ShortcutKeyPropery(ShortcutKey = "Ctrl+R")]
    PeopleNumModify,
    [Description("挂单/取单"), ShortcutKeyPropery(ShortcutKey = "Ctrl+G")]
    HangingAndPickingUpOrders,
    [Description("打印预结单"), ShortcutKeyPropery(ShortcutKey = "Ctrl+D")]
    PrintPreStatement
}
