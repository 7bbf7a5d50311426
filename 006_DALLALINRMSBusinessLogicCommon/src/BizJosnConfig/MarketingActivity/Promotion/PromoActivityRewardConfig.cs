using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Promotion;

/// <summary>
/// 营销活动优惠规则中的叠加设置与商品范围，对应活动的 reward_config
/// </summary>
public class PromoActivityRewardConfig
{
    /// <summary>
    /// 与优惠券的叠加方式
    /// </summary>
    public ShareExcludeType CouponShareType { get; set; } = ShareExcludeType.CanShare;

    /// <summary>
    /// 与会员价/会员日的叠加方式
    /// </summary>
    public ShareExcludeType MemberActivityShareType { get; set; } = ShareExcludeType.CanShare;

    /// <summary>
    /// 是否全部商品参与（整单类活动）
    /// </summary>
    public bool IsAllDish { get; set; }
}
