namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 会员等级的积分抵现规则：每 Score 积分抵 Amount 元
/// </summary>
public class CardLevelScoreCashOffsetConfig
{
    /// <summary>
    /// 是否允许积分抵现
    /// </summary>
    public bool IsEnable { get; set; }

    /// <summary>
    /// 每多少积分
    /// </summary>
    public decimal Score { get; set; }

    /// <summary>
    /// 抵多少元
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 单笔最多抵扣待付金额的百分比（0 为不限）
    /// </summary>
    public decimal MaxDeductRate { get; set; }

    /// <summary>
    /// 最低使用积分（可用积分少于此数时不能抵现）
    /// </summary>
    public decimal MinUseScore { get; set; }
}
