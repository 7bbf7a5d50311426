/*
 * Adds a long extension so a booking id alone can mark arrival without opening a table. It
 * delegates to BookingService.BookingOrderArrivedAsync with a parameter that holds only that id.
 */
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Models.ViewModels.Booking;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 预订单操作（按预订单Id）
    /// </summary>
    public static class BookingApiExtend
    {
        /// <summary>
        /// 预订确认到店（不开台）：云端标记到店后本地预订单标记为已到店
        /// </summary>
        public static async Task ConfirmArrial(this long bookingOrderId)
        {
            // A new service instance is created for each call, and nothing here catches, so errors
            // from the service reach the caller.
            await new BookingService().BookingOrderArrivedAsync(new BookingOrderArrivedParamModel
            {
                BookingOrderId = bookingOrderId
            });
        }
    }
}
