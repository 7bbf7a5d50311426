using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 支付状态
/// </summary>
public enum PayStatus
{
    /// <summary>
    /// 未支付
    /// </summary>
    [Description("未支付")]
    Unpaid = 0,

    /// <summary>
    /// 已确认（新建支付记录的初始状态，尚未付款）
    /// </summary>
    [Description("已确认")]
    Conformed = 1,

    /// <summary>
    /// 支付中
    /// </summary>
    [Description("支付中")]
    Paying = 2,

    /// <summary>
    /// 支付成功（PosConsumptionPayInfo.IsSuccessPay 视 3 与 8 为成功）
    /// </summary>
    [Description("支付成功")]
    Success = 3,

    /// <summary>
    /// 支付失败
    /// </summary>
    [Description("支付失败")]
    Fail = 4,

    /// <summary>
    /// 已取消
    /// </summary>
    [Description("已取消")]
    Cancelled = 5,

    /// <summary>
    /// 已撤销
    /// </summary>
    [Description("已撤销")]
    Reversed = 6,

    /// <summary>
    /// 撤销失败
    /// </summary>
    [Description("撤销失败")]
    RevocationFail = 7,

    /// <summary>
    /// 待支付
    /// </summary>
    [Description("待支付")]
    WaitPaying = 9,

    /// <summary>
    /// 支付计时中
    /// </summary>
    [Description("支付计时中")]
    PayTiming = 10,

    /// <summary>
    /// 待确认
    /// </summary>
    [Description("待确认")]
    WaitforConfirm = 11,

    /// <summary>
    /// 未确认
    /// </summary>
    [Description("未确认")]
    UnConfirm = 12,

    /// <summary>
    /// 确认失败
    /// </summary>
    [Description("确认失败")]
    ConfirmFail = 13,

    /// <summary>
    /// 挂账
    /// </summary>
    [Description("挂账")]
    Credit = 14,

    /// <summary>
    /// 支付成功待入账（订单中心的支付明细只列出已入账的支付，不列出此状态）
    /// </summary>
    [Description("支付成功")]
    PaySuccess = 8,

    /// <summary>
    /// 同 Success
    /// </summary>
    [Description("支付成功")]
    PaymentSucceeded = Success,

    /// <summary>
    /// 同 Success
    /// </summary>
    [Description("支付成功")]
    PaymentSuccessful = Success,

    /// <summary>
    /// 同 Success
    /// </summary>
    [Description("支付成功")]
    SUCCESS = Success,

    /// <summary>
    /// 同 Success
    /// </summary>
    [Description("支付成功")]
    Successed = Success,

    /// <summary>
    /// 同 Success
    /// </summary>
    [Description("支付成功")]
    Completed = Success,

    /// <summary>
    /// 同 Cancelled（用户取消）
    /// </summary>
    [Description("已取消")]
    UserCanceled = Cancelled,
}
