using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 抵扣券支付扩展信息（抵扣券支付记录 BusinessExtra 列的 json）
/// </summary>
public class CouponPayExtraVModel
{
    /// <summary>
    /// 使用的抵扣券
    /// </summary>
    public DeductionCouponVModel CouponInfo { get; set; }

    /// <summary>
    /// 使用张数（0 表示不能抵扣）
    /// </summary>
    public int UsedCouponNum { get; set; }

    /// <summary>
    /// 不能抵扣的原因
    /// </summary>
    public string NoDeductionMsg { get; set; }
}
