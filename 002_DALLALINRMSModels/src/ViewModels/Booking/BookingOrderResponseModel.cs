/*
 * Result of creating a booking order: its id and serial number.
 */
namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BookingOrderResponseModel
{
    public long BookingOrderId { get; set; }

    public string BookingOrderSerialNumber { get; set; }
}
