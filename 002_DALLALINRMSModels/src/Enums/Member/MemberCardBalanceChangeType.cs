namespace DALLALIN.RMS.Models.Enums.Member;

/// <summary>
/// 会员卡消费变动类型
/// </summary>
public enum MemberCardBalanceChangeType
{
    /// <summary>
    /// 会员储值余额变动
    /// </summary>
    ManageBalanceStored = 1,

    /// <summary>
    /// 会员消费余额变动
    /// </summary>
    ManageBalanceDeduct = 2,

    /// <summary>
    /// 会员积分储值变动
    /// </summary>
    ManageScoreStored = 3,

    /// <summary>
    /// 会员积分消费变动
    /// </summary>
    ManageScoreDeduct = 4,
    /// <summary>
    /// 同 ManageBalanceStored
    /// </summary>
    Stored = ManageBalanceStored,
    /// <summary>
    /// 同 ManageBalanceDeduct
    /// </summary>
    Deducted = ManageBalanceDeduct,
    /// <summary>
    /// 同 ManageScoreStored
    /// </summary>
    Increase = ManageScoreStored,
    /// <summary>
    /// 同 ManageScoreDeduct
    /// </summary>
    Decrease = ManageScoreDeduct,
}
