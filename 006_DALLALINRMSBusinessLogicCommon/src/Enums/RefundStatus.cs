using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 退款状态
/// </summary>
public enum RefundStatus
{
    /// <summary>
    /// 未退款
    /// </summary>
    [Description("未退款")]
    Begin = 0,

    /// <summary>
    /// 退款中
    /// </summary>
    [Description("退款中")]
    Refunding = 1,

    /// <summary>
    /// 已退款
    /// </summary>
    [Description("已退款")]
    Refunded = 2,

    /// <summary>
    /// 退款失败
    /// </summary>
    [Description("退款失败")]
    Failed = 3,

    /// <summary>
    /// 同 Refunded
    /// </summary>
    [Description("已退款")]
    Success = Refunded,

    /// <summary>
    /// 同 Failed
    /// </summary>
    [Description("退款失败")]
    RefundFailed = Failed,
}
