using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 实体卡类型（会员卡/礼品卡）
/// </summary>
public enum MemberCardType
{
    /// <summary>
    /// 会员卡
    /// </summary>
    [Description("会员卡")]
    MemberCard = 1,

    /// <summary>
    /// 礼品卡
    /// </summary>
    [Description("礼品卡")]
    GiftCard = 2,
}
