/*
 * Reads the takeout orders that were downloaded from third-party platforms, for a recent window of
 * days, and turns each row into a view model for display. FindOrderList works out the start of the
 * window and queries by creation time, newest first. It then passes every entity through ToVModel,
 * which copies the fields and casts the stored integer codes to the platform and status enums.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.ThirdTakeout;

namespace DALLALIN.RMS.Business.Dals
{
    /// <summary>
    /// 三方外卖订单数据访问（tp_third_takeout_order，由同步下载）
    /// </summary>
    public class ThirdTakeoutBusiness : CommonBusiness
    {
        /// <summary>
        /// 最近 days 天（含今天）的外卖订单，新的在前
        /// </summary>
        public async Task<List<ThirdTakeoutOrderVModel>> FindOrderList(int days)
        {
            // The window starts at midnight, days minus one days back, and any value below 1
            // counts as 1. For example, days=3 on a Wednesday begins at Monday 00:00, and days=0
            // begins at today 00:00.
            var beginTime = DateTime.Today.AddDays(1 - Math.Max(1, days));
            var orders = await GetDb().Queryable<TpThirdTakeoutOrderInfo>()
                .Where(t => t.CreatedOn >= beginTime)
                .OrderByDescending(t => t.CreatedOn)
                .ToListAsync();
            // The mapping runs in memory, after the whole result set has been loaded.
            return orders.Select(ToVModel).ToList();
        }

        private static ThirdTakeoutOrderVModel ToVModel(TpThirdTakeoutOrderInfo order)
        {
            // The enum casts do not check the stored integers, so a code with no named member
            // becomes an unnamed enum value instead of raising an error. TotalAmount comes from
            // TotalActualAmount and OrderTime comes from CreatedOn.
            return new ThirdTakeoutOrderVModel
            {
                Id = order.Id,
                ThirdPlatformType = (ThirdPlatformType)order.ThirdPlatformType,
                ThirdOrderId = order.ThirdOrderId,
                ThirdOrderSerial = order.ThirdOrderSerial,
                ThirdDaySeq = order.ThirdDaySeq,
                ConsumptionId = order.ConsumptionId,
                ConsumptionSerialNumber = order.ConsumptionSerialNumber,
                DeliveryType = order.DeliveryType,
                ReceiverPhone = order.ReceiverPhone,
                ReceiverName = order.ReceiverName,
                DeliveryAddress = order.DeliveryAddress,
                OrderStatus = (ThirdTakeoutOrderStatus)order.OrderStatus,
                AcceptStatus = (ThirdTakeoutAcceptStatus)order.AcceptStatus,
                CookStatus = (ThirdTakeoutCookStatus)order.CookStatus,
                MealStatus = (ThirdTakeoutMealStatus)order.MealStatus,
                DeliveryStatus = (ThirdTakeoutDeliveryStatus)order.DeliveryStatus,
                RefundStatus = (ThirdTakeoutRefundStatus)order.RefundStatus,
                TotalAmount = order.TotalActualAmount,
                IsBooking = order.IsBooking,
                OrderTime = order.CreatedOn,
                ExpectedDeliveryTime = order.ExpectTime,
                OrderInfoJson = order.OrderInfoJson
            };
        }
    }
}
