/*
 * Wraps one third-party takeout order for display: the stored order fields plus derived text and
 * status properties. OrderInfo deserializes OrderInfoJson with Newtonsoft on first use and caches
 * the result in a private field. The rider name in the status and delivery texts comes from that
 * cached object. OrderStatusTab places the order in a list tab and OrderStatusDisplay chooses its
 * status text. Both test the order, accept, cook, meal, delivery and refund statuses in a fixed
 * order, and the first match wins. Most derived members are ignored by both Newtonsoft and
 * System.Text.Json, so they are not written out when the model is serialized.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.Enums.ThirdPlatform;

namespace DALLALIN.RMS.Models.ViewModels.ThirdTakeout
{
    public class ThirdTakeoutOrderVModel
    {
        /// <summary>
        /// Cache behind OrderInfo. It stays null until a read finds non-blank OrderInfoJson, and
        /// once set it is kept even if OrderInfoJson is later reassigned.
        /// </summary>
        private ThirdTakeoutOrderInfoModel? _thirdTakeoutOrderInfoModel;

        public long Id { get; set; }
        public ThirdPlatformType ThirdPlatformType { get; set; }
        public string ThirdOrderId { get; set; }
        public string ThirdOrderSerial { get; set; }
        public string ThirdDaySeq { get; set; }
        public long ConsumptionId { get; set; }
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 1 means delivery; every other value, including 0, is treated as pickup by
        /// DeliveryTypeDisplay and DeliveryDisplay.
        /// </summary>
        public int DeliveryType { get; set; }

        /// <summary>
        /// This text has no JsonIgnore attributes, unlike the other derived texts, so both
        /// serializers write it out with the model.
        /// </summary>
        public string DeliveryTypeDisplay => DeliveryType == 1 ? "外送" : "自提";

        public string? ReceiverPhone { get; set; }

        /// <summary>
        /// A null or blank phone yields an empty string, so Tool.EncodePhoneNumber is only called
        /// with non-blank text.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string EncodeReceiverPhone => string.IsNullOrWhiteSpace(ReceiverPhone) ? "" : Tool.EncodePhoneNumber(ReceiverPhone);

        public string? ReceiverName { get; set; }
        public string? DeliveryAddress { get; set; }
        public ThirdTakeoutOrderStatus OrderStatus { get; set; }
        public ThirdTakeoutAcceptStatus AcceptStatus { get; set; }
        public ThirdTakeoutCookStatus CookStatus { get; set; }
        public ThirdTakeoutMealStatus MealStatus { get; set; }
        public ThirdTakeoutDeliveryStatus DeliveryStatus { get; set; }
        public ThirdTakeoutRefundStatus RefundStatus { get; set; }
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Only the value 1 counts as a booked order; any other value shows the order as immediate
        /// in DeliveryDisplay.
        /// </summary>
        public int IsBooking { get; set; }

        public DateTime OrderTime { get; set; }
        public DateTime ExpectedDeliveryTime { get; set; }

        /// <summary>
        /// Example: IsBooking 1, ExpectedDeliveryTime 18:30 and DeliveryType 1 give "18:30送达".
        /// IsBooking 0 with DeliveryType 2 gives "立即自提". The time uses the 24-hour HH:mm format.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string DeliveryDisplay => (IsBooking == 1 ? ExpectedDeliveryTime.ToString("HH:mm") : "立即") + (DeliveryType == 1 ? "送达" : "自提");

        public string? Remarks { get; set; }

        public string? OrderInfoJson { get; set; }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public ThirdTakeoutOrderInfoModel? OrderInfo
        {
            get
            {
                // Parses only when the cache is empty and the JSON is non-blank; blank JSON
                // returns null on every read. If DeserializeObject returns null, the next read
                // parses again. Malformed JSON makes Newtonsoft throw from this getter.
                if (_thirdTakeoutOrderInfoModel == null && !string.IsNullOrWhiteSpace(OrderInfoJson))
                {
                    _thirdTakeoutOrderInfoModel = JsonConvert.DeserializeObject<ThirdTakeoutOrderInfoModel>(OrderInfoJson);
                }
                return _thirdTakeoutOrderInfoModel;
            }
        }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string PlatformName => ThirdPlatformType switch
        {
            ThirdPlatformType.Meituan => "美团",
            ThirdPlatformType.TBSG => "淘宝闪购",
            ThirdPlatformType.JD => "京东",
            _ => $"未知平台"
        };

        /// <summary>
        /// Branches are tested top to bottom and the first match wins. Example: Confirmed,
        /// Accepted, CookStatus Pending and RefundStatus None give WatingCooking. The three active
        /// tabs all require RefundStatus None, so any refund state keeps an order out of them.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public ThirdTakeoutOrderTab OrderStatusTab
        {
            get
            {
                ThirdTakeoutOrderTab orderStatus;
                // The waiting-to-accept tab needs Pending, Unaccepted and no refund. A Pending
                // order whose refund state is neither None nor Refunded matches no branch and ends
                // with 0.
                if ((OrderStatus == ThirdTakeoutOrderStatus.Pending && AcceptStatus == ThirdTakeoutAcceptStatus.Unaccepted && RefundStatus == ThirdTakeoutRefundStatus.None)
                   )
                {
                    orderStatus = ThirdTakeoutOrderTab.WatingAcceptOrder;
                }
                else if ((OrderStatus == ThirdTakeoutOrderStatus.Confirmed && AcceptStatus == ThirdTakeoutAcceptStatus.Accepted && CookStatus == ThirdTakeoutCookStatus.Pending && RefundStatus == ThirdTakeoutRefundStatus.None))
                {
                    orderStatus = ThirdTakeoutOrderTab.WatingCooking;
                }
                else if ((OrderStatus == ThirdTakeoutOrderStatus.Confirmed && AcceptStatus == ThirdTakeoutAcceptStatus.Accepted && (CookStatus == ThirdTakeoutCookStatus.Cooking || CookStatus == ThirdTakeoutCookStatus.Cooked) && MealStatus == ThirdTakeoutMealStatus.Pending && RefundStatus == ThirdTakeoutRefundStatus.None))
                {
                    // Cooking and Cooked both land here while the meal is Pending, whereas
                    // OrderStatusDisplay shows them as separate texts.
                    orderStatus = ThirdTakeoutOrderTab.WatingMeal;
                }
                else if ((OrderStatus == ThirdTakeoutOrderStatus.Pending || OrderStatus == ThirdTakeoutOrderStatus.Confirmed || OrderStatus == ThirdTakeoutOrderStatus.Completed) &&
                    RefundStatus == ThirdTakeoutRefundStatus.Refunded)
                {
                    // Completed plus Refunded lands in this tab rather than in history, because
                    // this test comes before the history test.
                    orderStatus = ThirdTakeoutOrderTab.WatingRefund;
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Completed || OrderStatus == ThirdTakeoutOrderStatus.Cancelled || OrderStatus == ThirdTakeoutOrderStatus.Rejected || OrderStatus == ThirdTakeoutOrderStatus.Closed)
                {
                    orderStatus = ThirdTakeoutOrderTab.HistoryOrder;
                }
                else
                {
                    // Returns the enum's zero value for unmatched combinations. Example:
                    // Confirmed, Accepted, Cooked, MealStatus Ready and RefundStatus None fail
                    // every branch above.
                    orderStatus = 0;
                }
                return orderStatus;
            }
        }


        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string OrderStatusDisplay
        {
            get
            {
                string str;
                if ((OrderStatus == ThirdTakeoutOrderStatus.Pending && (AcceptStatus == ThirdTakeoutAcceptStatus.Unaccepted) && RefundStatus == ThirdTakeoutRefundStatus.None)
                   )
                {
                    str = "待接单";
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Confirmed && AcceptStatus == ThirdTakeoutAcceptStatus.Accepted
                    && CookStatus == ThirdTakeoutCookStatus.Pending && RefundStatus == ThirdTakeoutRefundStatus.None)
                {
                    str = "待制作";
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Confirmed && AcceptStatus == ThirdTakeoutAcceptStatus.Accepted
                   && CookStatus == ThirdTakeoutCookStatus.Cooking && RefundStatus == ThirdTakeoutRefundStatus.None)
                {
                    str = "制作中";
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Confirmed && AcceptStatus == ThirdTakeoutAcceptStatus.Accepted
                    && CookStatus == ThirdTakeoutCookStatus.Cooked && MealStatus == ThirdTakeoutMealStatus.Pending && RefundStatus == ThirdTakeoutRefundStatus.None)
                {
                    str = "待出餐";
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Confirmed && MealStatus == ThirdTakeoutMealStatus.Ready && DeliveryStatus == ThirdTakeoutDeliveryStatus.WaitingPickup && RefundStatus == ThirdTakeoutRefundStatus.None)
                {
                    // Only Confirmed, MealStatus Ready, WaitingPickup and no refund are checked
                    // here; the accept and cook statuses are not.
                    str = "待配送";
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Confirmed && DeliveryStatus == ThirdTakeoutDeliveryStatus.Delivering && RefundStatus == ThirdTakeoutRefundStatus.None)
                {
                    // Reading this text can trigger the lazy parse in OrderInfo. If OrderInfo or
                    // its DeliveryInfo is null, the rider name interpolates as empty.
                    str = $"骑手:{this.OrderInfo?.DeliveryInfo?.RiderName}配送中";
                }
                else if ((OrderStatus == ThirdTakeoutOrderStatus.Pending || OrderStatus == ThirdTakeoutOrderStatus.Confirmed || OrderStatus == ThirdTakeoutOrderStatus.Completed) &&
                    RefundStatus == ThirdTakeoutRefundStatus.Refunded)
                {
                    // Completed plus Refunded shows this refund text, not the completed text,
                    // because this branch is checked first.
                    str = "待退款";
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Completed)
                {
                    str = "已完成";
                }
                else if (OrderStatus == ThirdTakeoutOrderStatus.Cancelled || OrderStatus == ThirdTakeoutOrderStatus.Rejected || OrderStatus == ThirdTakeoutOrderStatus.Closed)
                {
                    // Cancelled, Rejected and Closed all share one cancelled text.
                    str = "已取消";
                }
                else
                {
                    // Empty for combinations no branch covers. Example: Confirmed, Accepted,
                    // Cooked, MealStatus Ready, DeliveryStatus Delivered and RefundStatus None.
                    str = "";
                }
                return str;
            }
        }
        


        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string DeliveryInfoDisplay
        {
            get
            {
                string str;
                // Rider text appears only for accepted orders that are Confirmed or Completed;
                // every other order gets an empty string.
                if ((OrderStatus == ThirdTakeoutOrderStatus.Confirmed || OrderStatus == ThirdTakeoutOrderStatus.Completed)
                   && AcceptStatus == ThirdTakeoutAcceptStatus.Accepted)
                {
                    // WaitingPickup shows the searching-for-rider text without touching OrderInfo.
                    // The Delivering and Delivered cases read OrderInfo and may parse
                    // OrderInfoJson. Example: Delivered with rider name X gives "骑手:X已送达".
                    switch (DeliveryStatus)
                    {
                        case ThirdTakeoutDeliveryStatus.WaitingPickup:
                            str = "寻找骑手中";
                            break;
                        case ThirdTakeoutDeliveryStatus.Delivering:
                            str = $"骑手:{this.OrderInfo?.DeliveryInfo?.RiderName}配送中";
                            break;
                        case ThirdTakeoutDeliveryStatus.Delivered:
                            str = $"骑手:{this.OrderInfo?.DeliveryInfo?.RiderName}已送达";
                            break;
                        // Delivery statuses other than the three handled give an empty string.
                        default: str = ""; break;
                    }
                }
                else
                {
                    str = "";
                }
                return str;
            }
        }
    }
}
