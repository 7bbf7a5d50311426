/*
 * Query filter for paged booking order lists. It adds status, a pre-ordered dish flag, business
 * timespan, creation date, an expected time range and a name or phone keyword to
 * BaseListParamModel's fields.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingOrderListParamModel : BaseListParamModel
{
    public BookingOrderStatus Status { get; set; }

    public int IsOrderDish { get; set; }

    public long BusinessTimespanId { get; set; }

    public DateTime CreatedDate { get; set; }

    /// <summary>
    /// 预约时间范围查询 - 开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// 预约时间范围查询 - 结束时间
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// 名称电话号码搜索
    /// </summary>
    public string SearchKeyWord { get; set; }
}
