using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 抵扣券支付参数（抵扣金额按券面额与使用张数计算，Amount 传 0）
/// </summary>
public class DeductionCouponPayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 支付金额（0 时按券计算）
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 使用的抵扣券
    /// </summary>
    public DeductionCouponVModel CouponInfo { get; set; }

    /// <summary>
    /// 使用张数
    /// </summary>
    public int UsedCouponNum { get; set; }
}
