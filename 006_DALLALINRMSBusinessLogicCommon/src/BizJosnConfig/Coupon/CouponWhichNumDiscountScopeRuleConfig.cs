namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 第几件折扣券使用范围配置
/// </summary>
public class CouponWhichNumDiscountScopeRuleConfig
{
    /// <summary>
    /// 是否全部菜品可用
    /// </summary>
    public bool IsAllDish { get; set; }
}
