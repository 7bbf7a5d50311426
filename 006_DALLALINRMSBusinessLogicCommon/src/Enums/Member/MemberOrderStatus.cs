using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 会员业务订单状态（充值、购卡、购券包）
/// <para>0 未支付、1 已支付、2 已关闭、3 已退款。</para>
/// </summary>
public enum MemberOrderStatus
{
    /// <summary>
    /// 待支付
    /// </summary>
    [Description("待支付")]
    ToBePaid = 0,

    /// <summary>
    /// 支付成功
    /// </summary>
    [Description("支付成功")]
    PaySuccess = 1,

    /// <summary>
    /// 支付取消
    /// </summary>
    [Description("支付取消")]
    PayCencel = 2,

    /// <summary>
    /// 退款
    /// </summary>
    [Description("退款")]
    Refund = 3,

    /// <summary>
    /// 支付失败
    /// </summary>
    [Description("支付失败")]
    PayFailed = 4,

    /// <summary>
    /// 部分退款
    /// </summary>
    [Description("部分退款")]
    PartialRefund = 5,

    /// <summary>
    /// 支付过期
    /// </summary>
    [Description("支付过期")]
    Expired = 6,

    /// <summary>
    /// 已冲销
    /// </summary>
    [Description("已冲销")]
    WriteOff = 7,

    /// <summary>
    /// 同 ToBePaid
    /// </summary>
    [Description("待支付")]
    tobepaid = ToBePaid,

    /// <summary>
    /// 同 ToBePaid
    /// </summary>
    [Description("待支付")]
    待支付 = ToBePaid,

    /// <summary>
    /// 同 PaySuccess
    /// </summary>
    [Description("支付成功")]
    paysuccess = PaySuccess,

    /// <summary>
    /// 同 PaySuccess
    /// </summary>
    [Description("支付成功")]
    支付成功 = PaySuccess,

    /// <summary>
    /// 同 PaySuccess
    /// </summary>
    [Description("支付成功")]
    Paid = PaySuccess,

    /// <summary>
    /// 同 PaySuccess（充值成功）
    /// </summary>
    [Description("支付成功")]
    Recharge = PaySuccess,

    /// <summary>
    /// 同 PayCencel
    /// </summary>
    [Description("支付取消")]
    paycencel = PayCencel,

    /// <summary>
    /// 同 PayCencel
    /// </summary>
    [Description("支付取消")]
    支付取消 = PayCencel,

    /// <summary>
    /// 同 Refund
    /// </summary>
    [Description("退款")]
    refund = Refund,

    /// <summary>
    /// 同 Refund
    /// </summary>
    [Description("退款")]
    退款 = Refund,

    /// <summary>
    /// 同 Refund
    /// </summary>
    [Description("退款")]
    RefundOrder = Refund,

    /// <summary>
    /// 同 PayFailed
    /// </summary>
    [Description("支付失败")]
    payfailed = PayFailed,

    /// <summary>
    /// 同 PayFailed
    /// </summary>
    [Description("支付失败")]
    支付失败 = PayFailed,

    /// <summary>
    /// 同 PartialRefund
    /// </summary>
    [Description("部分退款")]
    partialrefund = PartialRefund,

    /// <summary>
    /// 同 PartialRefund
    /// </summary>
    [Description("部分退款")]
    部分退款 = PartialRefund,

    /// <summary>
    /// 同 PartialRefund
    /// </summary>
    [Description("部分退款")]
    RefundSomeOrder = PartialRefund,

    /// <summary>
    /// 同 Expired
    /// </summary>
    [Description("支付过期")]
    expired = Expired,

    /// <summary>
    /// 同 Expired
    /// </summary>
    [Description("支付过期")]
    支付过期 = Expired,
}
