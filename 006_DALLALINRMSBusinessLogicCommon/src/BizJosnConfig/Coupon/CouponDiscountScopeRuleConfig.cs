namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 折扣券使用范围配置
/// </summary>
public class CouponDiscountScopeRuleConfig
{
    /// <summary>
    /// 是否全部菜品可用
    /// </summary>
    public bool IsAllDish { get; set; }
}
