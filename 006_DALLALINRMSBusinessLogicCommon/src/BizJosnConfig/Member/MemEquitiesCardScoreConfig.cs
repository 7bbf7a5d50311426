namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 权益卡积分配置
/// </summary>
public class MemEquitiesCardScoreConfig
{
    /// <summary>
    /// 是否开启消费送积分
    /// </summary>
    public bool IsOpenScore { get; set; }

    /// <summary>
    /// 每消费金额
    /// </summary>
    public decimal ConsumeAmount { get; set; }

    /// <summary>
    /// 赠送积分
    /// </summary>
    public decimal GiveScore { get; set; }
}
