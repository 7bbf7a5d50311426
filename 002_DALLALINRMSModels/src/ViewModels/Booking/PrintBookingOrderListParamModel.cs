using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

/// <summary>
/// Filters for printing the booking list; empty lists and zero flags mean no restriction.
/// </summary>
public class PrintBookingOrderListParamModel
{
    /// <summary>
    /// 区域ID集合
    /// </summary>
    public List<long> AreaIds { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public List<BookingOrderStatus> OrderStatusItems { get; set; }

    /// <summary>
    /// 桌台状态 0-不限 1-已点桌台 2-未点桌台
    /// </summary>
    public int IsChooseTable { get; set; }

    /// <summary>
    /// 餐饮状态 0-不限  1-已点菜 2-未点菜
    /// </summary>
    public int IsOrderDish { get; set; }
}
