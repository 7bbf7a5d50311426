/*
 * One day of a week view with that day's booking count.
 */
namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingOrderWeekSimpleListViewModel
{
    public DateTime Date { get; set; }

    public int BookingCount { get; set; }
}
