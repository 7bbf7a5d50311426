/*
 * Names the third-party takeout order tabs, each with a Description label.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.ThirdPlatform;

/// <summary>
/// 第三方外卖业务
/// </summary>
public enum ThirdTakeoutOrderTab
{
    [Description("待接单")]
    WatingAcceptOrder = 1,
    [Description("待制作")]
    WatingCooking,
    [Description("待出餐")]
    WatingMeal,
    /// <summary>
    /// Values 4 and 5 are unused, so WatingRefund is set to 6 explicitly.
    /// </summary>
    [Description("待退单")]
    WatingRefund = 6,
    [Description("历史订单")]
    HistoryOrder = 7
}
