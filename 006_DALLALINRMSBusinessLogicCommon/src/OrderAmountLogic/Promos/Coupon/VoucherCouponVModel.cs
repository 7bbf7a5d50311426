using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;

/// <summary>
/// 代金券
/// </summary>
public class VoucherCouponVModel : BaseCouponVModel
{
    /// <summary>
    /// 优惠规则
    /// </summary>
    public CouponVoucherPreferentialRuleConfig PromoRuleVm { get; set; }
}
