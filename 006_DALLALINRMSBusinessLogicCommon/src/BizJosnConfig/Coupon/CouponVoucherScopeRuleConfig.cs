namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 代金券使用范围配置
/// </summary>
public class CouponVoucherScopeRuleConfig
{
    /// <summary>
    /// 是否全部菜品可用
    /// </summary>
    public bool IsAllDish { get; set; }
}
