namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 一天中的时间段（开始、结束时刻）
/// </summary>
public class TimeSpanVModel
{
    /// <summary>
    /// 开始时间
    /// </summary>
    public TimeSpan BeginTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public TimeSpan EndTime { get; set; }
}
