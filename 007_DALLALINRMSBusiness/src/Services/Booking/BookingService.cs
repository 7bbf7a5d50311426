/*
 * Handles bookings by calling the cloud first and only then changing the local pos_booking_order
 * row, so the local table changes only after the cloud accepts. Save writes the cloud's reply
 * locally. Cancel and arrival update the local row in place, or insert the cloud's copy through
 * ToEntity when there is no local row. Booking deposits resolve the paying terminal and booking
 * number locally, then go to DepositService.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services.Booking
{
    /// <summary>
    /// 预订业务：保存、取消、到店（先提交云端，再同步到本地预订单表 pos_booking_order，供开台与移动点餐读取），预订订金收款
    /// </summary>
    public class BookingService : CommonBusiness
    {
        private readonly BookingApi _api = new BookingApi();

        /// <summary>
        /// 保存预订单（Id 为 0 时新增）；云端保存成功后写入本地预订单表，返回本地预订单
        /// </summary>
        public async Task<PosBookingOrderInfo> BookingOrderSaveAsync(BookingOrderDetailViewModel order)
        {
            if (order == null)
            {
                throw new MessageException("参数错误");
            }
            // Either a name or a phone number is enough; only both blank is refused.
            if (order.CustomerPhone.IsNullOrWhiteSpace() && order.CustomerName.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入客户姓名或手机号");
            }
            // A default DateTime means no booking time was chosen.
            if (order.BookingTime == default)
            {
                throw new MessageException("请选择预订时间");
            }
            // Zero diners is allowed; only negative counts are refused.
            if (order.DinerCount < 0)
            {
                throw new MessageException("用餐人数不能小于0");
            }
            var user = ServiceContext.Current?.User;
            var terminal = ServiceContext.Current?.RequestTerminal;
            // Creator and terminal are stamped only on new bookings, so editing an existing
            // booking keeps its original creator.
            if (order.Id == 0)
            {
                order.CreatedBy = user?.StaffId ?? 0;
                order.CreatedByName = user?.DisplayName;
                if (terminal != null)
                {
                    order.TerminalType = terminal.TerminalType;
                    order.TerminalId = terminal.DeviceId;
                }
            }

            // 菜品已压缩在 OrderDishDetailConfig 中，明细对象不随请求提交
            var dishItems = order.DishItems;
            BookingOrderDetailViewModel saved;
            try
            {
                // The dish list is emptied only for the request and put back in finally, so the
                // caller's object has its items back even if the cloud call throws.
                order.DishItems = new List<OrderItemData>();
                saved = await _api.BookingOrderSaveAsync(order);
            }
            finally
            {
                order.DishItems = dishItems;
            }
            // The cloud's saved copy must carry a positive id, because that id becomes the local
            // key.
            if (saved == null || saved.Id <= 0)
            {
                throw new MessageException("预订保存失败：云端无应答");
            }

            // The local row is built from the cloud's reply, not from the request, so it holds
            // what the cloud stored, including the id it assigned to a new booking.
            var entity = ToEntity(saved);
            // Storageable inserts when the id is new and updates when it exists, so saving the
            // same booking twice leaves one row.
            await GetDb().Storageable(entity).ExecuteCommandAsync();
            LogUtil.Info($"保存预订单：{entity.SerialNumber}（{entity.Id}），{entity.CustomerName} {entity.BookingTime:yyyy-MM-dd HH:mm}");
            return entity;
        }

        /// <summary>
        /// 取消预订：云端取消后把本地预订单标记为已取消
        /// </summary>
        public async Task BookingOrderCancelAsync(BookingOrderCancelParamModel param)
        {
            // Both the booking id and a non-blank reason are checked before the cloud is called.
            if (param == null || param.BookingOrderId <= 0)
            {
                throw new MessageException("参数错误");
            }
            if (param.Reason.IsNullOrWhiteSpace())
            {
                throw new MessageException("退订原因不能为空！");
            }
            // The cloud is called before the local update, so a cloud failure leaves the local row
            // untouched.
            var cancelled = await _api.BookingOrderCancelAsync(param) ?? throw new MessageException("取消预订失败：云端无应答");
            var user = ServiceContext.Current?.User;
            var now = DateTime.Now;
            // The cloud's cancel time is used when it sends one; otherwise local time is used.
            var cancelTime = cancelled.CancelTime ?? now;
            var operatorId = user?.StaffId ?? 0;
            var operatorName = user?.DisplayName ?? "";
            var remark = param.Reason;
            // Sets the status to Cancel, stores the reason as CancelRemark, and records the
            // current user as both canceller and modifier. The returned count is the number of
            // local rows changed.
            var count = await GetDb().Updateable<PosBookingOrderInfo>()
                .SetColumns(t => new PosBookingOrderInfo
                {
                    Status = (int)BookingOrderStatus.Cancel,
                    CancelTime = cancelTime,
                    CancelRemark = remark,
                    CancelOperatorId = operatorId,
                    CancelOperatorName = operatorName,
                    ModifiedBy = operatorId,
                    ModifiedOn = now
                })
                .Where(t => t.Id == param.BookingOrderId)
                .ExecuteCommandAsync();
            if (count == 0)
            {
                // 本地没有（其他终端创建）时，按云端返回的预订单补一条
                await GetDb().Storageable(ToEntity(cancelled)).ExecuteCommandAsync();
            }
            LogUtil.Info($"取消预订：{param.BookingOrderId}，原因：{param.Reason}");
        }

        /// <summary>
        /// 预订到店：云端标记到店后把本地预订单标记为已到店（记录实际到店时间）
        /// </summary>
        public async Task BookingOrderArrivedAsync(BookingOrderArrivedParamModel param)
        {
            if (param == null || param.BookingOrderId <= 0)
            {
                throw new MessageException("参数错误");
            }
            var arrived = await _api.BookingOrderArrivedAsync(param) ?? throw new MessageException("预订到店失败：云端无应答");
            var now = DateTime.Now;
            // When the reply has no arrival time, local time is used instead.
            var arriveTime = arrived.ActualArriveTime == default ? now : arrived.ActualArriveTime;
            var count = await GetDb().Updateable<PosBookingOrderInfo>()
                .SetColumns(t => new PosBookingOrderInfo { Status = (int)BookingOrderStatus.HasArrived, ActualArriveTime = arriveTime, ModifiedOn = now })
                .Where(t => t.Id == param.BookingOrderId)
                .ExecuteCommandAsync();
            // As with cancelling, a booking with no local row is inserted from the cloud's reply.
            if (count == 0)
            {
                await GetDb().Storageable(ToEntity(arrived)).ExecuteCommandAsync();
            }
        }

        /// <summary>
        /// 预订订金收款（移动端）：clientId 为发起收款的终端标识（用于记录收款终端），bookingOrderId 大于 0 时订金关联该预订单
        /// </summary>
        public static async Task<DepositOrderResponseModel> SaveDepositOrder(DepositOrderCreateModel request, string clientId, long bookingOrderId)
        {
            if (request == null)
            {
                throw new MessageException("参数错误");
            }
            // The terminal is looked up by its unique code only when the request names none. An
            // unknown code leaves TerminalId at 0.
            if (!clientId.IsNullOrWhiteSpace() && request.TerminalId == 0)
            {
                var uniqueCode = clientId;
                var terminal = await new CommonBusiness().GetDb().Queryable<BiTerminalInfo>().Where(t => t.UniqueCode == uniqueCode).FirstAsync();
                if (terminal != null)
                {
                    request.TerminalId = terminal.TerminalId;
                }
            }
            if (bookingOrderId > 0)
            {
                // The booking link is set even when the local row is missing; in that case the
                // request's own BookingOrderNumber is kept.
                var booking = await new CommonBusiness().GetDb().Queryable<PosBookingOrderInfo>().InSingleAsync(bookingOrderId);
                request.BookingOrderId = bookingOrderId;
                request.BookingOrderNumber = booking?.SerialNumber ?? request.BookingOrderNumber;
            }
            LogUtil.Info($"终端 {clientId} 订金收款：{request.CustomerName} {request.ReceiveAmount}");
            // The payment itself is made by DepositService.DepositOrderPayAsync, and its result is
            // returned unchanged.
            return await new DepositService().DepositOrderPayAsync(request);
        }

        /// <summary>
        /// 云端预订单 → 本地预订单
        /// </summary>
        private static PosBookingOrderInfo ToEntity(BookingOrderDetailViewModel o)
        {
            // Shop name and org always come from the local shop config, never from the cloud copy.
            // ModifiedBy is set to the creator and ModifiedOn to now. Deposit items are stored as
            // a JSON string, or null when absent. A missing CancelTime becomes the DateTime
            // default, a default CreatedOn becomes now, and StatusCode is always 1.
            return new PosBookingOrderInfo
            {
                Id = o.Id,
                SerialNumber = o.SerialNumber,
                Type = (int)o.Type,
                Status = (int)o.Status,
                TerminalType = (int)o.TerminalType,
                TerminalId = o.TerminalId,
                FirstBanquetTypeId = o.FirstBanquetTypeId,
                FirstBanquetTypeName = o.FirstBanquetTypeName,
                SecondBanquetTypeId = o.SecondBanquetTypeId,
                SecondBanquetTypeName = o.SecondBanquetTypeName,
                BanquetName = o.BanquetName,
                BookingTimeType = (int)o.BookingTimeType,
                IsSelectTime = o.IsSelectTime,
                BusinessTimespanId = o.BusinessTimespanId,
                BusinessTimespanName = o.BusinessTimespanName,
                BookingTime = o.BookingTime,
                ExpectedArriveTime = o.ExpectedArriveTime,
                ActualArriveTime = o.ActualArriveTime,
                DinerCount = o.DinerCount,
                IsAppointTable = o.IsAppointTable,
                BookingTableCount = o.BookingTableCount,
                BookingTableConfig = o.BookingTableConfig,
                BookingTableNameItems = o.BookingTableNameItems,
                SpareEmptyTableCount = o.SpareEmptyTableCount,
                SpareColdTableCount = o.SpareColdTableCount,
                SpareWholeTableCount = o.SpareWholeTableCount,
                CustomerId = o.CustomerId,
                MemberId = o.MemberId,
                MemberCardId = o.MemberCardId,
                CustomerName = o.CustomerName,
                CustomerPhone = o.CustomerPhone,
                CustomerGender = o.CustomerGender,
                TableStandardAmount = o.TableStandardAmount,
                IsOrderDish = o.IsOrderDish,
                OrderDishType = (int)o.OrderDishType,
                IsBanquetPackageDiscount = o.IsBanquetPackageDiscount,
                BanquetPackageId = o.BanquetPackageId,
                BanquetPackageName = o.BanquetPackageName,
                BanquetPackagePrice = o.BanquetPackagePrice,
                BanquetPackageCount = o.BanquetPackageCount,
                OrderDishDetailConfig = o.OrderDishDetailConfig,
                DepositItems = o.DepositOrderItems == null ? null : JsonConvert.SerializeObject(o.DepositOrderItems),
                DepositAmount = o.DepositAmount,
                DepositRemainAmount = o.DepositRemainAmount,
                AccountManagerId = o.AccountManagerId,
                AccountManagerName = o.AccountManagerName,
                Remark = o.Remark,
                CancelTime = o.CancelTime ?? default,
                CancelRemark = o.CancelRemark,
                ConsumptionRemark = o.ConsumptionRemark,
                ShopName = ShopConfig.Instance.ShopName,
                OrgId = ShopConfig.Instance.OrgId,
                CreatedByName = o.CreatedByName,
                CreatedOrg = ShopConfig.Instance.OrgId,
                CreatedBy = o.CreatedBy,
                CreatedOn = o.CreatedOn == default ? DateTime.Now : o.CreatedOn,
                ModifiedBy = o.CreatedBy,
                ModifiedOn = DateTime.Now,
                StatusCode = 1,
            };
        }
    }
}
