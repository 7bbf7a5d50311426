/*
 * Supplies the peripheral settings menu to the shared submenu layout. The array position of each
 * entry is its index for selection and highlighting.
 */
namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 店铺设置 - 外设管理：子菜单 + 对应的设置页（与 BusinessSettingIndex 相同的布局与样式）
/// </summary>
public class DriveSettingIndex : SubMenuSettingIndexComp
{
    protected override (string Title, Type Page)[] Menus { get; } =
    {
        ("称重设置", typeof(LocalWeighSettingPage)),
        ("条码秤", typeof(LocalBarcodeScalePage)),
        ("扫码设备", typeof(LocalScanEquipmentPage)),
        ("读卡器", typeof(LocalReadCard)),
        ("钱箱", typeof(LocalCashBox)),
        ("客显", typeof(CustDisplayPage)),
        ("智盘", typeof(LocalIntelligentMenuPage)),
    };
}
