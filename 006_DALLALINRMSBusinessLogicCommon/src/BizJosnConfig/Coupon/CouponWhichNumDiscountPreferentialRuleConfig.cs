namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 第几件折扣券优惠规则配置
/// </summary>
public class CouponWhichNumDiscountPreferentialRuleConfig
{
    /// <summary>
    /// 指定菜品满足份数
    /// </summary>
    public int SatisfyNum { get; set; }
}
