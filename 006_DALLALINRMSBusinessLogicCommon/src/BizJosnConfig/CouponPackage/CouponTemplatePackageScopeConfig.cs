namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.CouponPackage;

/// <summary>
/// 券包适用范围配置
/// </summary>
public class CouponTemplatePackageScopeConfig
{
    /// <summary>
    /// 是否全部会员可购买
    /// </summary>
    public bool IsAllMember { get; set; }

    /// <summary>
    /// 可购买的会员卡类型Id
    /// </summary>
    public List<long> CardTypeIds { get; set; } = new List<long>();
}
