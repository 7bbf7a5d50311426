namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 时间范围（开始、结束时间）
/// </summary>
public class DateTimeRange
{
    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime EndTime { get; set; }
}
