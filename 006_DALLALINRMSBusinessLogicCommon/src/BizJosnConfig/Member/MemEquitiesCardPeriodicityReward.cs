using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 权益卡周期好礼
/// </summary>
public class MemEquitiesCardPeriodicityReward
{
    /// <summary>
    /// 是否开启周期好礼
    /// </summary>
    public bool IsPeriodicityReward { get; set; }

    /// <summary>
    /// 发放周期
    /// </summary>
    public MemCycleType Cycle { get; set; }

    /// <summary>
    /// 每周发放的星期
    /// </summary>
    public List<int> WeekDays { get; set; }

    /// <summary>
    /// 每月发放的日期
    /// </summary>
    public List<int> MonthDays { get; set; }

    /// <summary>
    /// 发放时间
    /// </summary>
    public string GiveTime { get; set; }

    /// <summary>
    /// 发放总次数
    /// </summary>
    public int PeriodsNum { get; set; }
}
