namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Activity;

/// <summary>
/// 禁用日期段
/// </summary>
public class CouponDisableDate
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
