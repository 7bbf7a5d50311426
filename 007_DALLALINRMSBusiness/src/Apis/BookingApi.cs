/*
 * Thin wrappers over the cloud booking area. Each one posts its parameter through
 * BaseApi.PostAsync and returns the data payload. Calls for a single order or a summary return
 * null when the cloud sends no data, while the three list calls substitute an empty list, so only
 * the former need null checks. Save, cancel and arrive return the order as the cloud holds it
 * after the change.
 */
using DALLALIN.RMS.Models.ViewModels.Booking;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 预订接口（云端）
    /// </summary>
    public partial class BookingApi : BaseApi
    {
        /// <summary>
        /// First path segment for every method here, giving paths such as booking/BookingOrderSave.
        /// </summary>
        private const string Area = "booking";

        /// <summary>
        /// 预订单详情；不存在时返回 null
        /// </summary>
        public async Task<BookingOrderDetailViewModel> GetBookingOrderDetailAsync(long id)
        {
            // Sent as {id}.
            return await PostAsync<BookingOrderDetailViewModel>($"{Area}/GetBookingOrderDetail", new { id });
        }

        /// <summary>
        /// 预订单分页列表与各状态数量
        /// </summary>
        public async Task<BookingOrderListSummaryResponseModel> GetBookingOrderListAsync(BookingOrderListParamModel param)
        {
            // There is no empty fallback here, so missing data gives null rather than an empty
            // summary.
            return await PostAsync<BookingOrderListSummaryResponseModel>($"{Area}/GetBookingOrderList", param);
        }

        /// <summary>
        /// 按天汇总的预订单（月视图）
        /// </summary>
        public async Task<List<BookingOrderMonthSimpleListViewModel>> GetBookingOrderMonthSimpleListAsync(BookingOrderListParamModel param)
        {
            // The ?? means the month view never receives null when the cloud sends no data.
            return await PostAsync<List<BookingOrderMonthSimpleListViewModel>>($"{Area}/GetBookingOrderMonthSimpleList", param) ?? new List<BookingOrderMonthSimpleListViewModel>();
        }

        /// <summary>
        /// 按天汇总的预订数量（周视图）
        /// </summary>
        public async Task<List<BookingOrderWeekSimpleListViewModel>> GetBookingOrderWeekSimpleListAsync(BookingOrderListParamModel param)
        {
            // Same empty-list fallback as the month view.
            return await PostAsync<List<BookingOrderWeekSimpleListViewModel>>($"{Area}/GetBookingOrderWeekSimpleList", param) ?? new List<BookingOrderWeekSimpleListViewModel>();
        }

        /// <summary>
        /// 时间范围内各预订状态的数量
        /// </summary>
        public async Task<List<BookingOrderListSummaryResponseModel.BookingOrderStatusCountItem>> GetMonthStatusCountSummaryAsync(BookingOrderListParamModel param)
        {
            // Items are the summary model's nested status-count type, and missing data also
            // becomes an empty list.
            return await PostAsync<List<BookingOrderListSummaryResponseModel.BookingOrderStatusCountItem>>($"{Area}/GetMonthStatusCountSummary", param)
                   ?? new List<BookingOrderListSummaryResponseModel.BookingOrderStatusCountItem>();
        }

        /// <summary>
        /// 保存预订单（Id 为 0 时新增），返回保存后的预订单
        /// </summary>
        public async Task<BookingOrderDetailViewModel> BookingOrderSaveAsync(BookingOrderDetailViewModel order)
        {
            // The whole view model is serialized as the body, and its null properties are dropped
            // by the shared settings.
            return await PostAsync<BookingOrderDetailViewModel>($"{Area}/BookingOrderSave", order);
        }

        /// <summary>
        /// 取消预订，返回取消后的预订单
        /// </summary>
        public async Task<BookingOrderDetailViewModel> BookingOrderCancelAsync(BookingOrderCancelParamModel param)
        {
            // A failing status throws, so a null result only means the cloud returned no data.
            return await PostAsync<BookingOrderDetailViewModel>($"{Area}/BookingOrderCancel", param);
        }

        /// <summary>
        /// 预订到店，返回到店后的预订单
        /// </summary>
        public async Task<BookingOrderDetailViewModel> BookingOrderArrivedAsync(BookingOrderArrivedParamModel param)
        {
            // Returns the order after arrival, or null if the cloud sends no data.
            return await PostAsync<BookingOrderDetailViewModel>($"{Area}/BookingOrderArrived", param);
        }
    }
}
