using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方外卖订单状态
/// </summary>
public enum ThirdTakeoutOrderStatus
{
    /// <summary>
    /// 待确认
    /// </summary>
    [Description("待确认")]
    Pending = 1,

    /// <summary>
    /// 已确认
    /// </summary>
    [Description("已确认")]
    Confirmed = 2,

    /// <summary>
    /// 已完成
    /// </summary>
    [Description("已完成")]
    Completed = 3,

    /// <summary>
    /// 已取消
    /// </summary>
    [Description("已取消")]
    Cancelled = 4,

    /// <summary>
    /// 已拒单
    /// </summary>
    [Description("已拒单")]
    Rejected = 5,

    /// <summary>
    /// 已关闭
    /// </summary>
    [Description("已关闭")]
    Closed = 6,

    /// <summary>
    /// 退款中
    /// </summary>
    [Description("退款中")]
    Refunding = 7,

    /// <summary>
    /// 已退款
    /// </summary>
    [Description("已退款")]
    Refunded = 8,

    /// <summary>
    /// 同 Completed
    /// </summary>
    [Description("已完成")]
    完成 = Completed,
}
