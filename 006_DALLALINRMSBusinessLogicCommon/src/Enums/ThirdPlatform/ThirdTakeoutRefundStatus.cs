using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方外卖退款状态
/// </summary>
public enum ThirdTakeoutRefundStatus
{
    /// <summary>
    /// 无退款
    /// </summary>
    [Description("无退款")]
    None = 0,

    /// <summary>
    /// 已退款
    /// </summary>
    [Description("已退款")]
    Refunded = 1,
}
