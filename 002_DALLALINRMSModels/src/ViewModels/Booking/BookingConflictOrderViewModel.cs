/*
 * Short summary of a booking order for conflict display: title, customer name and phone, diner
 * count, serial number and meal duration, with Type defaulting to 1.
 */
namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingConflictOrderViewModel
{
    public string Title { get; set; }
    public string CustomerNamePhone { get; set; }
    public int DinerCount { get; set; }
    public string SerialNumber { get; set; }

    public int Type { get; set; } = 1;

    public int MealDuration { get; set; }
}
