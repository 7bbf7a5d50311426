namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Activity;

/// <summary>
/// 可用时段
/// </summary>
public class CouponTimePeriod
{
    /// <summary>
    /// 开始小时
    /// </summary>
    public int BeginHour { get; set; }

    /// <summary>
    /// 开始分钟
    /// </summary>
    public int BeginMinute { get; set; }

    /// <summary>
    /// 结束小时
    /// </summary>
    public int EndHour { get; set; }

    /// <summary>
    /// 结束分钟
    /// </summary>
    public int EndMinute { get; set; }
}
