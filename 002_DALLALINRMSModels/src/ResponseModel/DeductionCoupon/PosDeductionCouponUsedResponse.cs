namespace DALLALIN.RMS.Models.ResponseModel.DeductionCoupon;

/// <summary>
/// 抵用券使用返回数据模型。
/// </summary>
public class PosDeductionCouponUsedResponse
{
    /// <summary>
    /// 执行订单号。
    /// </summary>
    public string TradeNo { get; set; }

    /// <summary>
    /// 券码。
    /// </summary>
    public string VoucherNo { get; set; }

    /// <summary>
    /// 消费时间。
    /// </summary>
    public DateTime SuccessTime { get; set; }
}
