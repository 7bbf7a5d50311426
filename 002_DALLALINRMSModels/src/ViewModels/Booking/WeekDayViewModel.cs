namespace DALLALIN.RMS.Models.ViewModels.Booking;

/// <summary>
/// 周的日期格式
/// </summary>
public class WeekDayViewModel
{

    /// <summary>
    /// 全日期
    /// </summary>
    public DateTime Date { get; set; }
    /// <summary>
    /// 是否是今天
    /// </summary>
    public bool IsToday { get; set; } 
    /// <summary>
    /// 是否是选择的
    /// </summary>
    public bool IsChoose { get; set; } 
    /// <summary>
    /// 日期的描述
    /// </summary>
    public string DateDesc { get; set; }
    /// <summary>
    /// 星期名称
    /// </summary>
    public string WeekName { get; set; }
    /// <summary>
    /// 当前日期的订单数量
    /// </summary> 
    public int OrderCount { get; set; }
}
