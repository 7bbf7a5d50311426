/*
 * Carries a flag for opening the booking save page, plus an order id.
 */
namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingTableDetailResult
{
     
    /// <summary>
    /// 跳转到预约信息
    /// </summary>
    public bool IsShowBookingSavePage { get; set; }
    
    public long OrderId { get; set; }
}
