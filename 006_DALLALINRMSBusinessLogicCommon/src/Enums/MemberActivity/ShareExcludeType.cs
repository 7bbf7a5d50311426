using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;

/// <summary>
/// 营销活动与其它优惠（优惠券、会员价/会员日）的叠加方式
/// </summary>
public enum ShareExcludeType
{
    /// <summary>
    /// 可叠加
    /// </summary>
    [Description("可叠加")]
    CanShare = 1,

    /// <summary>
    /// 不同享
    /// </summary>
    [Description("不同享")]
    NotShare = 2,

    /// <summary>
    /// 同享
    /// </summary>
    [Description("同享")]
    Share = 3,
}
