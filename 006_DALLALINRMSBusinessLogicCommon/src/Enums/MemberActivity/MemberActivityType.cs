using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;

/// <summary>
/// 会员储值活动类型：会员卡充值活动、礼品卡活动（实体卡售卡时按是否礼品卡选择）
/// </summary>
public enum MemberActivityType
{
    /// <summary>
    /// 充值活动
    /// </summary>
    [Description("充值活动")]
    Recharge = 1,

    /// <summary>
    /// 礼品卡活动
    /// </summary>
    [Description("礼品卡活动")]
    Gift = 2,
}
