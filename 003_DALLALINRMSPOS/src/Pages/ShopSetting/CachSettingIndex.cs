/*
 * Supplies the cashier settings menu, whose titles and pages the base class renders in array
 * order.
 */
namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 店铺设置 - 收银设置：子菜单 + 对应的设置页（与 BusinessSettingIndex 相同的布局与样式）
/// </summary>
public class CachSettingIndex : SubMenuSettingIndexComp
{
    /// <summary>
    /// Titles are inserted as markup by the base class, so the escaped ampersand in the first title
    /// displays as a single ampersand.
    /// </summary>
    protected override (string Title, Type Page)[] Menus { get; } =
    {
        ("收银&amp;点餐并行", typeof(LocalCashierOrderPage)),
        ("快捷键", typeof(LocalShortcutKeyPage)),
        ("自动退出账号", typeof(LocalSwitchAccountShortcutKeyPage)),
        ("开机自动启动", typeof(LocalAutoStartPage)),
        ("盲扫设置", typeof(LocalBlindSearchPage)),
    };
}
