/*
 * Calendar-month day entry: one date, its booking total and short per-booking items for display.
 */
namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingOrderMonthSimpleListViewModel
{
    public DateTime Date { get; set; }

    public List<BookingOrderMonthSimpleItem> Items { get; set; }

    /// <summary>
    /// 预订总数
    /// </summary>
    public int BookingCount { get; set; }

    public class BookingOrderMonthSimpleItem
    {
        public DateTime BookingTime { get; set; }

        public string BusinessTimespanName { get; set; }

        /// <summary>
        /// Uses BusinessTimespanName when the C() check on it is false, and otherwise the HH:mm
        /// form of BookingTime, such as "18:30".
        /// </summary>
        public string ShowTimeDesc => !BusinessTimespanName.C() ? BusinessTimespanName : BookingTime.ToString("HH:mm");

        public string CustomerName { get; set; }

        /// <summary>
        /// 是否临期未到店
        /// </summary>
        public bool IsNotArrived { get; set; }
    }
}
