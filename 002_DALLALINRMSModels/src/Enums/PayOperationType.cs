using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
///  支付操作类型
/// </summary>
public enum PayOperationType
{
    /// <summary>
    /// 支付请求
    /// </summary>
    [Description("支付请求")]
    Payment = 1,
    /// <summary>
    /// 支付查询
    /// </summary>
    [Description("支付查询")]
    PaymentSearch,
    /// <summary>
    /// 退款请求
    /// </summary>
    [Description("退款请求")]
    Refund,
    /// <summary>
    /// 退款查询
    /// </summary>
    [Description("退款查询")]
    RefundSearch
}
