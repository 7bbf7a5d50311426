using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

/// <summary>
/// 选中的预约的时间段
/// </summary>
public class BookingTimeSelectedModel
{
    /// <summary>
    /// 预约的时间类型 正常还是宴会
    /// </summary>
    public BookingTimeType TimeType { get; set; }

    /// <summary>
    /// 宴会的时候 需要 选择 预计到达时间 ，默认是用用户上一次点击的位置
    /// </summary>
    public long BusinessTimespanId { get; set; }

    /// <summary>
    /// Display name for BusinessTimespanId. The two are set separately and must be kept in sync by
    /// the caller.
    /// </summary>
    public string BusinessTimespanName { get; set; }

    /// <summary>
    /// 选择 时间段
    /// </summary>
    public BiBusinessTimespanInfo BusinessTimespan { get; set; }

    /// <summary>
    /// 当宴会的时候
    /// </summary>
    public DateTime BookingTime { get; set; }

    /// <summary>
    /// 宴会的时候 需要 选择 预计到达时间
    /// </summary>
    public DateTime ExpectedArriveTime { get; set; }
    
    /// <summary>
    /// 是否选择时间了 0 是没选择 1 选择了
    /// </summary>
    public int IsSelectTime { get; set; }
}
