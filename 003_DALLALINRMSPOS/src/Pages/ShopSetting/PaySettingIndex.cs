/*
 * Supplies the three payment setting entries to the shared submenu layout, which renders them in
 * this order.
 */
namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 店铺设置 - 支付设置：子菜单 + 对应的设置页（与 BusinessSettingIndex 相同的布局与样式）
/// </summary>
public class PaySettingIndex : SubMenuSettingIndexComp
{
    protected override (string Title, Type Page)[] Menus { get; } =
    {
        ("结算方式排序", typeof(OnlinePaymentPatternSortPage)),
        ("快捷支付", typeof(LocalFastPaymentPage)),
        ("语音播报", typeof(LocalPaymentRemindSoundPage)),
    };
}
