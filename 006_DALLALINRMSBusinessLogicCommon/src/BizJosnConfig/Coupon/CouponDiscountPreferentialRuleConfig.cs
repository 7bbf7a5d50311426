using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 折扣券优惠规则配置
/// </summary>
public class CouponDiscountPreferentialRuleConfig
{
    /// <summary>
    /// 门槛类型
    /// </summary>
    public CouponPreferentialType PreferentialType { get; set; }

    /// <summary>
    /// 满足金额
    /// </summary>
    public decimal SatisfyAmount { get; set; }

    /// <summary>
    /// 折扣（如8.5表示8.5折）
    /// </summary>
    public decimal PreferentialDiscount { get; set; }
}
