using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 代金券优惠规则配置
/// </summary>
public class CouponVoucherPreferentialRuleConfig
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
    /// 代金券面额
    /// </summary>
    public decimal PreferentialAmount { get; set; }
}
