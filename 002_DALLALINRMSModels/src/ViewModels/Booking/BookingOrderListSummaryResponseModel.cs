/*
 * Booking list response pairing a page of rows with per-status counts.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingOrderListSummaryResponseModel
{
    public PagedList<BookingOrderLisViewModel> PagedList { get; set; }

    public List<BookingOrderStatusCountItem> StatusCountList { get; set; }
    public class BookingOrderStatusCountItem
    {
        public BookingOrderStatus Status { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Appends the count in parentheses to the status description, so a count of 5 ends the
        /// text with "(5)".
        /// </summary>
        public string DisplayName => $"{Status.EnumDesc()}({Count})";
    }
}
