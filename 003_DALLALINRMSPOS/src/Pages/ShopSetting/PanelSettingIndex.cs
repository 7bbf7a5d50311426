/*
 * Supplies the interface settings menu to the shared submenu layout, listing each title with the
 * page it opens. An entry's array position is its index for selection.
 */
using DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 店铺设置 - 界面设置：子菜单 + 对应的设置页（与 BusinessSettingIndex 相同的布局与样式）
/// </summary>
public class PanelSettingIndex : SubMenuSettingIndexComp
{
    protected override (string Title, Type Page)[] Menus { get; } =
    {
        ("点餐界面", typeof(LocalPanelSettingPage)),
        ("桌台卡片", typeof(LocalStandartTableSettingPage)),
        ("正餐点餐/结算", typeof(LocalStandartOrderAndSettleSettingPage)),
        ("快餐点餐界面", typeof(LocalQuickOrderPanelSettingPage)),
        ("副屏设置", typeof(LocalSecondScreenSettingPage)),
    };
}
