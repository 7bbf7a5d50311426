using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 余额账户类型
/// <para>The values the cloud writes on a card's flows: 1 the principal, 2 the gift balance, 3 the points.</para>
/// </summary>
public enum BalanceAccountType
{
    /// <summary>
    /// 本金
    /// </summary>
    [Description("本金")]
    SelfBalance = 1,

    /// <summary>
    /// 赠送
    /// </summary>
    [Description("赠送")]
    GiveBalance = 2,

    /// <summary>
    /// 积分
    /// </summary>
    [Description("积分")]
    Score = 3,
}
