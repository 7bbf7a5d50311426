using System.Collections.Generic;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;

/// <summary>
/// 优惠券适用门店配置（券模板 scope_config）
/// </summary>
public class CouponScopeRuleConfig
{
    /// <summary>
    /// 是否全部门店可用
    /// </summary>
    public bool IsAllShop { get; set; }

    /// <summary>
    /// 适用门店（指定门店时）
    /// </summary>
    public List<long> OrgIds { get; set; }

    /// <summary>
    /// 不适用门店（全部门店时排除）
    /// </summary>
    public List<long> ExcludeOrgIds { get; set; }
}
