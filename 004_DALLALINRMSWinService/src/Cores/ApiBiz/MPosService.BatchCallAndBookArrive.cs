/*
 * Handles mobile POS actions: batch number calling and meal pickup for the take-number queue,
 * removing cart items, and opening tables when a booking guest arrives. The take-number methods
 * handle their ids one at a time and then publish one MQTT take-number notification after the
 * loop. The cart and table methods check input and the caller's role before changing anything.
 * They call FlushPending after their changes, except for cart removals in the 下单车 context.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.WinService.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 手机端批量叫号
        /// </summary>
        /// <param name="request"></param>
        public async Task BatchCallNumberAsync(MposBatchCallNumberRequest request)
        {
            //1.获取设置的总广播次数
            var shopSystemConfigVModel = DataCache.Instance.OnlineConfig;
            // A configured count of 0 becomes 1, so each number is announced at least once. For
            // example, 0 gives 1 and 3 gives 3.
            var broadcastCount = shopSystemConfigVModel.CallNumberBroadcastCount == 0 ? 1 : shopSystemConfigVModel.CallNumberBroadcastCount;
            //2.调用客户端的叫号播放
            foreach (var item in request.Items)
            {
                // The call is recorded before its voice is sent. If a later item throws, the
                // earlier items have already been called and announced, and no notification is
                // published.
                await new TakeNumberService().CallNumber(new CallNumberParamModel
                {
                    Id = item.Id,
                    SnackTakeNumber = item.SnackTakeNumber,
                    CallNumberType = (CallNumberType)request.CallNumberType,
                    Content = request.Content
                });
                // Content is a format template where {0} is replaced by the item's number. For
                // example, "No. {0}" with "A012" gives "No. A012".
                var voiceText = string.Format(request.Content, item.SnackTakeNumber);
                TcpServerHostTask.SendPlayVoice(voiceText, broadcastCount, true);
            }
            // Sent once after the whole batch, not once per item.
            await MqttMessageTask.PublishTakeNumberNotify();
        }

        /// <summary>
        /// 清除购物车
        /// </summary>
        /// <param name="request"></param>
        public async Task<OrderLogicResult> DeleteItemCart(BatchDeleteCartItemsRequest request)
        {
            // A null request or empty key list is rejected before any consumption service is
            // resolved.
            if (request == null || request.DishKeys.IsNullOrEmpty()) throw new MessageException("参数错误");
            // The consumption service is resolved before the role check, so a bad consumption id
            // fails first.
            var service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);

            CheckRole(Role.PosOperateType.清除购物车, "");
            await service.RemoveShopCartItem(request.DishKeys);

            //判断会话标识
            if (request.OrderContextType != MPosOrderContextType.下单车)
            {
                // Removals in the 下单车 context are not flushed here.
                await FlushPending();
            }

            // The result is built from the same service instance, so it shows the cart after
            // removal.
            return BuildOrderLogicResult(service);
        }

        /// <summary>
        /// 取餐
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task BatchTakeMealAsync(MposBatchTakeMeelRequest request)
        {
            // Ids are handled one after another. An empty list still sends the notification below.
            foreach (var id in request.Ids)
            {
                var param = new TakeMeelParamModel
                {
                    Id = id,
                    TakeMeelType = (TakeMeelType)request.TakeMeelType
                };
                await new TakeNumberService().TakeMeel(param);
            }
            await MqttMessageTask.PublishTakeNumberNotify();
        }

        /// <summary>
        /// 手机端预订开台前置接口
        /// </summary>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        public async Task<OpenTableResult> BookArriveOpenTableAsync(BookOpenTableRequest request)
        {
            // A booking id of zero or less, or no selected tables, is rejected before the role
            // check and before any lookups.
            if (request == null || request.BookingOrderId <= 0 || request.SelectTableIds.IsNullOrEmpty()) throw new MessageException("参数错误");

            CheckRole(Role.PosOperateType.开台, "");

            var bookingOrderDetail = await new BookingApi().GetBookingOrderDetailAsync(request.BookingOrderId);
            // Only a booking still in the 预订中 status can be opened.
            if (bookingOrderDetail == null || bookingOrderDetail.Status != BookingOrderStatus.预订中)
                throw new MessageException("预订单状态异常");

            var tableOrders = await new OrderBusiness().FindTableOrderList(false);
            foreach (var tableId in request.SelectTableIds)
            {
                var occupiedOrder = tableOrders.FirstOrDefault(o => o.TableId == tableId);
                // A selected table with no entry in the list is also rejected. The message then
                // shows the raw table id because there is no display name. For example, with
                // selections 5 and 7 and no entry for 7, the message names "7".
                if (occupiedOrder == null || !occupiedOrder.IsEmpty)
                    throw new MessageException($"所选桌台[{occupiedOrder?.DisplayTableName ?? tableId.ToString()}]已被占用");
            }

            var orderItems = new List<OrderItemData>();
            // A blank dish config leaves the order with no pre-selected items.
            if (!bookingOrderDetail.OrderDishDetailConfig.IsNullOrWhiteSpace())
            {
                var decodedJson = CompressUtil.UnCompressByZstdEncoding(bookingOrderDetail.OrderDishDetailConfig);
                // The config is Zstd-compressed JSON, and a null result from deserializing becomes
                // an empty list.
                orderItems = JsonConvert.DeserializeObject<List<OrderItemData>>(decodedJson) ?? new List<OrderItemData>();
            }

            // Carries the booking's customer, timing, diner count and dishes into the new order.
            var extraVModel = new BookOrderExtraVModel
            {
                BookId = bookingOrderDetail.Id,
                BusinessTimespanId = bookingOrderDetail.BusinessTimespanId,
                CustomerId = bookingOrderDetail.CustomerId,
                CustomerName = bookingOrderDetail.CustomerName,
                CustomerPhone = bookingOrderDetail.CustomerPhone,
                MemberCardId = bookingOrderDetail.MemberCardId,
                AccountManagerId = bookingOrderDetail.AccountManagerId,
                BookingTime = bookingOrderDetail.BookingTime,
                ExpectedArriveTime = bookingOrderDetail.ExpectedArriveTime,
                PeopleNum = bookingOrderDetail.DinerCount,
                OrderRemark = bookingOrderDetail.ConsumptionRemark,
                OrderItems = orderItems,
            };

            // Only deposits with the 待使用 status are passed on. A missing deposit list becomes
            // empty.
            var depositOrders = bookingOrderDetail.DepositOrderItems
                ?.Where(d => d.Status == DepositOrderStatus.待使用)
                .ToList() ?? new List<DepositOrderListViewModel>();

            CardDetailVModel? memberCard = null;
            // The member card is looked up only when the booking has a positive card id.
            if (extraVModel.MemberCardId > 0)
            {
                memberCard = await new MemberApi().GetMemberCardById(extraVModel.MemberCardId);
            }

            var bookingService = new BookingService();
            // The booking is marked as arrived before the order exists. If creating the order
            // fails, nothing in this method undoes that.
            await bookingService.BookingOrderArrivedAsync(new BookingOrderArrivedParamModel
            {
                BookingOrderId = bookingOrderDetail.Id
            });

            var loginInfo = GetAuthorizedLoginInfo();
            // PeopleNum here is 1, while extraVModel carries the booking's diner count.
            var orderId = await OrderService.AddOrderByBookOrder(new AddOrderVModel
            {
                WaiterId = default,
                AuthId = loginInfo.StaffId,
                BanquetNum = default,
                CreateBy = ServiceContext.Current.User?.StaffId ?? 0,
                MemberCard = memberCard,
                OrderSource = OrderSourceType.POS,
                PeopleNum = 1,
                PropertyType = OrderPropertyType.点菜订单,
                OrderType = OrderType.堂食,
                TableCardNo = string.Empty,
                TableRemark = string.Empty
            }, request.SelectTableIds, extraVModel, depositOrders);

            // Flushed before the order is read back below.
            await FlushPending();

            var orderBusiness = new OrderBusiness();
            var orderInfo = await orderBusiness.GetByIdAsync<Models.Entitys.PosOrderInfo>(orderId);
            // The consumption id is 0 when the order record cannot be found.
            var consumption = orderInfo?.ConsumptionId ?? 0;

            return new OpenTableResult
            {
                OrderId = orderId,
                ConsumptionId = consumption,
            };
        }
    }
}
