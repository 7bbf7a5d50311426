using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Promotion;

/// <summary>
/// 营销活动适用范围（门店、商品、人群），对应活动的 scope_config
/// </summary>
public class PromoActivityScopeConfig
{
    /// <summary>
    /// 是否全部门店
    /// </summary>
    public bool IsAllShop { get; set; }

    /// <summary>
    /// 适用门店（非全部门店时）
    /// </summary>
    public List<long> OrgIds { get; set; } = new List<long>();

    /// <summary>
    /// 排除门店（全部门店时）
    /// </summary>
    public List<long> ExcludeOrgIds { get; set; } = new List<long>();

    /// <summary>
    /// 是否全部商品
    /// </summary>
    public bool IsAllDish { get; set; }

    /// <summary>
    /// 参与人群
    /// </summary>
    public ApplyUserType ApplyUserType { get; set; } = ApplyUserType.UnLimit;

    /// <summary>
    /// 指定会员时可参与的会员等级
    /// </summary>
    public List<long> CardLevelIds { get; set; } = new List<long>();

    /// <summary>
    /// 门店是否在范围内
    /// </summary>
    public bool IsShopInScope(long orgId)
    {
        return IsAllShop
            ? !(ExcludeOrgIds?.Contains(orgId) ?? false)
            : (OrgIds?.Contains(orgId) ?? false);
    }
}
