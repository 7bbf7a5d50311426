using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 菜品券优惠规则配置
/// </summary>
public class CouponGoodPreferentialRuleConfig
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
    /// 是否限定核销次数
    /// </summary>
    public bool IsVerifyNum { get; set; }

    /// <summary>
    /// 可核销次数
    /// </summary>
    public int VerifyNum { get; set; }
}
