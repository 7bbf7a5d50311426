namespace DALLALIN.RMS.Models.ViewModels.Booking;

/// <summary>
/// 月份日期项视图模型
/// </summary>
public class MonthDayViewModel
{
    /// <summary>
    /// 日期
    /// </summary>
    public DateTime Date { get; set; }

    /// <summary>
    /// 日期数字
    /// </summary>
    public int Day { get; set; }

    /// <summary>
    /// 农历日期
    /// </summary>
    public string LunarDate { get; set; }

    /// <summary>
    /// 是否当前月
    /// </summary>
    public bool IsCurrentMonth { get; set; }

    /// <summary>
    /// 是否是当天
    /// </summary>
    public bool IsToday { get; set; }

    /// <summary>
    /// 是否被选中
    /// </summary>
    public bool IsSelected { get; set; }

    /// <summary>
    /// 是否是特殊节假日
    /// </summary>
    public bool IsSpecialDay { get; set; }

    /// <summary>
    /// 有可能是特殊节日的描述 
    /// </summary>
    public string SpecialDayName { get; set; }
    /// <summary>
    /// 是否是过去的时间
    /// </summary>
    public bool IsBeforeToday { get; set; }

    /// <summary>
    /// 是否是占位符（空日期）
    /// </summary>
    public bool IsEmpty { get; set; }

    /// <summary>
    /// 这一天预约的数量
    /// </summary>
    public int BookingCount { get; set; }

    /// <summary>
    /// 当前预约单列表
    /// </summary>
    public List<BookingOrderMonthSimpleListViewModel.BookingOrderMonthSimpleItem> BookingOrders { get; set; } =
        new List<BookingOrderMonthSimpleListViewModel.BookingOrderMonthSimpleItem>();
}
