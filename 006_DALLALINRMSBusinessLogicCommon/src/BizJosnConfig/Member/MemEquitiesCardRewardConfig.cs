namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 权益卡奖励配置（开卡礼与周期好礼）
/// </summary>
public class MemEquitiesCardRewardConfig
{
    /// <summary>
    /// 开卡礼
    /// </summary>
    public MemEquitiesCardOpenCardReward OpenCard { get; set; }

    /// <summary>
    /// 周期好礼
    /// </summary>
    public MemEquitiesCardPeriodicityReward Periodicity { get; set; }
}
