using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 餐台的账单状态（由餐台当前订单的状态得出）
/// </summary>
public enum BillTableStatusType
{
    /// <summary>
    /// 空闲（无订单）
    /// </summary>
    [Description("空闲")]
    Empty = 0,

    /// <summary>
    /// 未结账（就餐中）
    /// </summary>
    [Description("未结账")]
    UnPaid = 1,

    /// <summary>
    /// 已预结（已打单，待支付）
    /// </summary>
    [Description("已预结")]
    PrePaid = 2,

    /// <summary>
    /// 已结账（待清台）
    /// </summary>
    [Description("待清台")]
    CheckedOut = 3,

    /// <summary>
    /// 同 UnPaid
    /// </summary>
    [Description("未结账")]
    Eating = UnPaid,

    /// <summary>
    /// 同 PrePaid
    /// </summary>
    [Description("已预结")]
    AwaitPay = PrePaid,

    /// <summary>
    /// 同 CheckedOut
    /// </summary>
    [Description("待清台")]
    Clean = CheckedOut,
}
