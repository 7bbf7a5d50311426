namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 一天内的时间段
/// </summary>
public class TimeRange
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
