namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 会员等级积分配置
/// <para>Read from the entity JSON column (MemCardLevelInfo.ScoreConfig).</para>
/// </summary>
public class MemCardLevelScoreConfig
{
    /// <summary>
    /// 积分抵现规则
    /// </summary>
    public CardLevelScoreCashOffsetConfig CashOffset { get; set; }
}
