namespace DALLALIN.RMS.Models.ResponseModel.DeductionCoupon;

/// <summary>
/// 抵用券撤销返回数据。
/// </summary>
public class PosRevokeDeductionCouponUsedResponse
{
    /// <summary>
    /// 退款订单号。
    /// </summary>
    public string RefundTradeNo { get; set; }

    /// <summary>
    /// 券码。
    /// </summary>
    public string VoucherNo { get; set; }
}
