namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 菜品券使用范围配置
/// </summary>
public class CouponGoodScopeRuleConfig
{
    /// <summary>
    /// 是否全部菜品可用
    /// </summary>
    public bool IsAllDish { get; set; }
}
