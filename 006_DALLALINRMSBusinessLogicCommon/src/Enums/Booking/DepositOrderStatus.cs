using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 订金单状态
/// </summary>
public enum DepositOrderStatus
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    全部 = 0,

    /// <summary>
    /// 已收款，未使用
    /// </summary>
    [Description("未使用")]
    未使用 = 1,

    /// <summary>
    /// 部分使用
    /// </summary>
    [Description("部分使用")]
    部分使用 = 2,

    /// <summary>
    /// 部分退款
    /// </summary>
    [Description("部分退款")]
    PartialRefund = 3,

    /// <summary>
    /// 已退款
    /// </summary>
    [Description("已退款")]
    Cancled = 4,

    /// <summary>
    /// 已转出
    /// </summary>
    [Description("已转出")]
    FinishTransferOrder = 5,

    /// <summary>
    /// 同 未使用
    /// </summary>
    [Description("未使用")]
    待使用 = 未使用,

    /// <summary>
    /// 同 未使用（收款成功）
    /// </summary>
    [Description("未使用")]
    Paid = 未使用,

    /// <summary>
    /// 同 未使用（收款成功）
    /// </summary>
    [Description("未使用")]
    PaySuccess = 未使用,
}
