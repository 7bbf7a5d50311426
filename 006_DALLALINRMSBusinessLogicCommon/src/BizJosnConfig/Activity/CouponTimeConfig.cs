using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Activity;

/// <summary>
/// 优惠券使用时间配置（有效期、可用周期、时段与禁用日期）
/// </summary>
public class CouponTimeConfig
{
    /// <summary>
    /// 有效期类型
    /// </summary>
    public ValidityPeriodType ValidityPeriodType { get; set; }

    /// <summary>
    /// 固定有效期开始日期
    /// </summary>
    public DateTime? BeginDate { get; set; }

    /// <summary>
    /// 固定有效期结束日期
    /// </summary>
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// 赠送后有效天数
    /// </summary>
    public int EffectiveDay { get; set; }

    /// <summary>
    /// 赠送后延迟生效天数（有效天数类型：从今天起延后几天开始生效）
    /// </summary>
    public int DelayDay { get; set; }

    /// <summary>
    /// 可用周期
    /// </summary>
    public MemCycleType Cycle { get; set; }

    /// <summary>
    /// 每周可用的星期（0为星期日）
    /// </summary>
    public List<int> WeekDays { get; set; }

    /// <summary>
    /// 每月可用的日期
    /// </summary>
    public List<int> MonthDays { get; set; }

    /// <summary>
    /// 是否全天可用
    /// </summary>
    public bool IsAllDay { get; set; }

    /// <summary>
    /// 可用时段
    /// </summary>
    public List<CouponTimePeriod> TimePeriods { get; set; }

    /// <summary>
    /// 法定节假日是否禁用
    /// </summary>
    public bool IsDisableStatutoryHoliday { get; set; }

    /// <summary>
    /// 禁用日期段
    /// </summary>
    public List<CouponDisableDate> DisableDates { get; set; }
}
