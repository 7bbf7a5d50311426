/*
 * Implements three groups of order workflows against DbConnectHelper.Db. Booking arrival opens one
 * order per table through AddOrderBySingle and groups the extra tables under the first one. It
 * then stamps the booking data and links deposits inside a transaction, and finally fills the
 * shopping cart. NotTestConsumptionIds is the shared gate that MakingTest uses to refuse test
 * marking and that QueryMakingTestList uses to hide ineligible bills. OpenInvoice and
 * InvoiceFlushRed rewrite the invoice fields on a consumption. MakingTest, InvoiceFlushRed and the
 * success path of OpenInvoice call ConsumptionService.NotifyConsumptionChanged after their write.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.Models.ViewModels.Order;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 订单服务：预订单到店开台、测试单标记与查询、消费单开票与红冲记录
    /// </summary>
    public static partial class OrderService
    {
        #region 预订开台

        /// <summary>
        /// 预订单到店开台：第一个桌台开台为主单（人数、餐段、备注取预订单），其余桌台开台后联台到主单；
        /// 主订单记录预订单Id与预订信息；预订的菜品放入新单的购物车；待使用的订金挂到消费单。返回主订单Id
        /// </summary>
        public static async Task<long> AddOrderByBookOrder(AddOrderVModel param, List<long> tableIds, BookOrderExtraVModel book, List<DepositOrderListViewModel> deposits)
        {
            if (param == null || tableIds == null || tableIds.Count == 0) throw new MessageException("开台参数错误！");
            book ??= new BookOrderExtraVModel();
            // Booking values override the caller's only when they are set: a zero PeopleNum, a
            // zero timespan id or a blank remark keeps what param already held.
            if (book.PeopleNum > 0) param.PeopleNum = book.PeopleNum;
            if (book.BusinessTimespanId > 0) param.BusinessTimespanId = book.BusinessTimespanId;
            if (!book.OrderRemark.IsNullOrWhiteSpace()) param.OrderRemark = book.OrderRemark;
            // The same param object is reused for every table with only TableId changed, so every
            // order gets the booking's people count, timespan and remark.
            param.TableId = tableIds[0];
            long mainOrderId = await AddOrderBySingle(param);

            var others = new List<GroupOrdersTableParamVModel>();
            // The first table is skipped here because it is already the main order; Distinct keeps
            // a repeated id among the rest from opening twice.
            foreach (long tableId in tableIds.Skip(1).Distinct())
            {
                param.TableId = tableId;
                long orderId = await AddOrderBySingle(param);
                others.Add(new GroupOrdersTableParamVModel { TableId = tableId, OrderId = orderId });
            }
            if (others.Count > 0)
            {
                // Grouping runs only when there is more than one table, with the first table and
                // its order as the main order.
                await ConsumptionService.AddGroupOrders(new GroupAddOrdersParamVModel
                {
                    OperatorId = param.CreateBy,
                    AuthId = param.AuthId,
                    MainOrder = new GroupOrdersTableParamVModel { TableId = tableIds[0], OrderId = mainOrderId },
                    Tables = others
                });
            }

            var db = DbConnectHelper.Db;
            var mainOrder = await db.Queryable<PosOrderInfo>().InSingleAsync(mainOrderId);
            // Booking data, deposits and dishes are all attached to the main order's consumption,
            // read back after grouping.
            long cid = mainOrder.ConsumptionId;
            var items = book.OrderItems ?? new List<OrderItemData>();
            // OrderItems is set to null so the dish list is not stored in the extra JSON; the
            // dishes go into the cart instead.
            string bookExtra = JsonConvert.SerializeObject(new BookOrderExtraVModel
            {
                BookId = book.BookId,
                BusinessTimespanId = book.BusinessTimespanId,
                CustomerId = book.CustomerId,
                CustomerName = book.CustomerName,
                CustomerPhone = book.CustomerPhone,
                MemberCardId = book.MemberCardId,
                AccountManagerId = book.AccountManagerId,
                BookingTime = book.BookingTime,
                ExpectedArriveTime = book.ExpectedArriveTime,
                PeopleNum = book.PeopleNum,
                OrderRemark = book.OrderRemark,
                OrderItems = null
            });
            long bookId = book.BookId;
            var now = DateTime.Now;
            // The transaction covers the booking fields on the main order and the deposit links;
            // orders and grouping done above are outside it.
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { BookOrderId = bookId, BookOrderExtra = bookExtra, ModifiedOn = now })
                    .Where(t => t.Id == mainOrderId).ExecuteCommandAsync();
                var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(cid);
                foreach (var deposit in deposits ?? new List<DepositOrderListViewModel>())
                {
                    long depositId = deposit.Id;
                    // A deposit already linked to this consumption with StatusCode 1 is skipped,
                    // so repeating the call does not add a second link.
                    bool linked = await db.Queryable<PosConsumptionDepositInfo>().Where(t => t.ConsumptionId == cid && t.DepositId == depositId && t.StatusCode == 1).AnyAsync();
                    if (linked) continue;
                    await db.Insertable(new PosConsumptionDepositInfo
                    {
                        Id = ConsumptionLogic.GetSnowFlakeId(),
                        StatusCode = 1,
                        BrandId = consumption.BrandId,
                        OrgId = consumption.OrgId,
                        ShopCode = consumption.ShopCode,
                        ShopName = consumption.ShopName,
                        ConsumptionId = cid,
                        ConsumptionSerialNumber = consumption.SerialNumber,
                        BusinessDate = consumption.BusinessDate,
                        DepositId = deposit.Id,
                        DepositSerial = deposit.SerialNumber,
                        DepositType = (int)deposit.Type,
                        BookingOrderId = bookId,
                        OriginAmount = deposit.ReceiveAmount,
                        BalanceAmount = deposit.RemainAmount,
                        PaymentName = deposit.PaymentPatternName,
                        DepositCreateTime = deposit.CreatedOn,
                        CustomerName = deposit.CustomerName,
                        CustomerPhone = deposit.CustomerPhone,
                        CreatedBy = param.CreateBy,
                        CreatedOn = now
                    }).ExecuteCommandAsync();
                }
            });
            // A failed transaction surfaces as a MessageException that includes the database error
            // text.
            if (!result.IsSuccess) throw new MessageException("预订开台失败：" + result.ErrorMessage);
            // Dishes are added after the commit through a cart service built from the consumption
            // id; an empty or null item list adds nothing.
            if (items.Count > 0)
            {
                var service = await ConsumptionService.CreateConsumptionServiceFromShopCart(cid);
                await service.AddToShopCart(items);
            }
            return mainOrderId;
        }

        #endregion

        #region 测试单

        /// <summary>
        /// 不能设为测试单的支付方式：会员卡（储值、积分）、礼品卡、团购券、挂账、订金
        /// </summary>
        private static readonly List<PaymentPatternType> NotTestPayTypes = new()
        {
            PaymentPatternType.MemberStoreValue, PaymentPatternType.MemberScore, PaymentPatternType.GiftCardPay, PaymentPatternType.GroupCouponPay,
            PaymentPatternType.MeituanGroupon, PaymentPatternType.DouyinGroupon, PaymentPatternType.DianpingGroupon, PaymentPatternType.KoubeiGroupon,
            PaymentPatternType.CreditPay, PaymentPatternType.DepositPay
        };

        /// <summary>
        /// 不能设为测试单的消费单：已开发票，或有上述支付方式的成功支付
        /// </summary>
        private static async Task<List<long>> NotTestConsumptionIds(List<long> consumptionIds)
        {
            // An empty input returns at once without querying.
            if (consumptionIds.Count == 0) return new List<long>();
            var db = DbConnectHelper.Db;
            // Invoiced bills are matched by InvoiceStatus 2, which OpenInvoice writes on success.
            var invoiced = (await db.Queryable<PosConsumptionInfo>().Where(t => consumptionIds.Contains(t.Id) && t.InvoiceStatus == ConsumptionInvoiceOpened).ToListAsync()).Select(t => t.Id);
            // Only active pay rows (StatusCode 1) of the listed patterns are loaded; IsSuccessPay
            // is then applied in memory.
            var pays = await db.Queryable<PosConsumptionPayInfo>().Where(t => consumptionIds.Contains(t.ConsumptionId) && NotTestPayTypes.Contains(t.PaymentPatternType) && t.StatusCode == 1).ToListAsync();
            // A bill that is both invoiced and paid by a listed pattern appears once because of
            // Distinct.
            return invoiced.Concat(pays.Where(t => t.IsSuccessPay).Select(t => t.ConsumptionId)).Distinct().ToList();
        }

        /// <summary>
        /// 标记或取消测试单：消费单及其订单、菜品、费用、支付的测试标记，通知上传
        /// </summary>
        public static async Task MakingTest(long consumptionId, bool isTest)
        {
            var db = DbConnectHelper.Db;
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null) throw new MessageException("消费单不存在");
            // The eligibility check runs only when marking; cancelling a test mark is always
            // allowed.
            if (isTest && (await NotTestConsumptionIds(new List<long> { consumptionId })).Count > 0)
                throw new MessageException("已开发票或使用会员卡/礼品卡/团购券、挂账、订金支付的订单不支持设置测试单");
            int flag = isTest ? 1 : 0;
            var now = DateTime.Now;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { IsTest = flag, ModifiedOn = now }).Where(t => t.Id == consumptionId).ExecuteCommandAsync();
                // The consumption, orders, dishes, fees and payments are all updated in one
                // transaction, so they all flip together or stay as they were.
                await db.Updateable<PosOrderInfo>().SetColumns(t => t.IsTest == flag).Where(t => t.ConsumptionId == consumptionId).ExecuteCommandAsync();
                await db.Updateable<PosOrderDishInfo>().SetColumns(t => t.IsTest == flag).Where(t => t.ConsumptionId == consumptionId).ExecuteCommandAsync();
                await db.Updateable<PosOrderFeeInfo>().SetColumns(t => t.IsTest == flag).Where(t => t.ConsumptionId == consumptionId).ExecuteCommandAsync();
                await db.Updateable<PosConsumptionPayInfo>().SetColumns(t => t.IsTest == flag).Where(t => t.ConsumptionId == consumptionId).ExecuteCommandAsync();
            });
            if (!result.IsSuccess) throw new MessageException((isTest ? "标记测试单" : "取消测试单") + "失败：" + result.ErrorMessage);
            // The upload notice is sent only after the transaction succeeds.
            ConsumptionService.NotifyConsumptionChanged(consumptionId);
        }

        /// <summary>
        /// 测试单管理的已结账消费单分页：按结账日期范围、是否测试单、订单来源、支付方式、流水号/桌台/取餐号筛选，
        /// 按结账时间倒序。返回当前页与总数
        /// </summary>
        public static async Task<(List<TestOrderListViewModel>, int)> QueryMakingTestList(int pageNum, int pageSize, bool isTest, DateTime start, DateTime end,
            List<int> orderSources, List<long> paymentIds, string queryText)
        {
            var db = DbConnectHelper.Db;
            int test = isTest ? 1 : 0;
            var begin = start.Date;
            // The end bound is exclusive and set to the start of the day after end, so every time
            // on the end day matches; an unset end (MinValue) removes the upper bound.
            var stop = end == DateTime.MinValue ? DateTime.MaxValue : end.Date.AddDays(1);
            var settled = new List<int> { (int)DiningOrderStatus.ClearPaid, (int)DiningOrderStatus.LeftTable };
            List<long> paidIds = null;
            if (paymentIds != null && paymentIds.Count > 0)
            {
                // When payment methods are given, the matching consumption ids are found first:
                // active, successful pays of those patterns within the date window.
                paidIds = (await db.Queryable<PosConsumptionPayInfo>()
                    .Where(t => paymentIds.Contains(t.PaymentPatternId) && t.StatusCode == 1 && t.BusinessDate >= begin && t.BusinessDate < stop)
                    .ToListAsync()).Where(t => t.IsSuccessPay).Select(t => t.ConsumptionId).Distinct().ToList();
                // No matching payment means an empty page with total 0, and no consumption query
                // is run.
                if (paidIds.Count == 0) return (new List<TestOrderListViewModel>(), 0);
            }
            bool hasText = !queryText.IsNullOrWhiteSpace();
            // All settled bills in the window are loaded only to find the ones that cannot be test
            // bills.
            var inRange = await db.Queryable<PosConsumptionInfo>().Where(t => t.StatusCode == 1 && settled.Contains(t.ConsumptionStatus) && t.BusinessDate >= begin && t.BusinessDate < stop).ToListAsync();
            // These ids are excluded for both values of isTest, so invoiced or member-card-paid
            // bills never appear in either list.
            var notTestIds = await NotTestConsumptionIds(inRange.Select(t => t.Id).ToList());
            var query = db.Queryable<PosConsumptionInfo>()
                .Where(t => t.StatusCode == 1 && t.IsTest == test && settled.Contains(t.ConsumptionStatus) && t.BusinessDate >= begin && t.BusinessDate < stop)
                .WhereIF(notTestIds.Count > 0, t => !notTestIds.Contains(t.Id))
                .WhereIF(orderSources != null && orderSources.Count > 0, t => orderSources.Contains(t.OrderSource))
                .WhereIF(paidIds != null, t => paidIds.Contains(t.Id))
                .WhereIF(hasText, t => t.SerialNumber.Contains(queryText) || t.TableNames.Contains(queryText) || t.SnackTakeNumber.Contains(queryText));
            // The total is counted on the filtered query before paging, so it is the number across
            // all pages.
            int total = await query.CountAsync();
            // Page number and size below 1 are raised to 1, so page 0 returns the first page.
            var list = await query.OrderByDescending(t => t.BillDate).ToPageListAsync(Math.Max(1, pageNum), Math.Max(1, pageSize));
            var ids = list.Select(t => t.Id).ToList();
            // Pay rows are loaded only for bills on this page; an empty page skips the query.
            var pays = ids.Count == 0 ? new List<PosConsumptionPayInfo>() : await db.Queryable<PosConsumptionPayInfo>().Where(t => ids.Contains(t.ConsumptionId) && t.StatusCode == 1).ToListAsync();
            var rows = list.Select(t => new TestOrderListViewModel
            {
                ConsumptionId = t.Id,
                SerialNumber = t.SerialNumber,
                ConsumptionAmount = t.TotalActualAmount,
                TableName = t.TableNames,
                TakeNumber = t.SnackTakeNumber,
                OrderSource = t.OrderSource,
                PaidDesc = !t.PaidDesc.IsNullOrWhiteSpace() ? t.PaidDesc : JsonConvert.SerializeObject(pays.Where(p => p.ConsumptionId == t.Id && p.IsSuccessPay)
                    .Select(p => new ConsumptionPaidDescVModel { Name = p.PaymentName, Amount = p.PaidAmount }).ToList())
            }).ToList();
            return (rows, total);
        }

        #endregion

        #region 开票

        /// <summary>
        /// 消费单开票状态（invoice_status）：0 未开票 2 已开票 3 开票失败/已红冲
        /// </summary>
        private const int ConsumptionInvoiceOpened = 2;

        /// <summary>
        /// Status 3 is written both when opening fails and when the invoice is red-flushed.
        /// </summary>
        private const int ConsumptionInvoiceFailedOrRed = 3;

        /// <summary>
        /// 记录消费单的开票结果：成功（有开票记录且无错误）时记为已开票，保存发票类型、金额、开票人与开票记录；
        /// 失败时记为开票失败与失败原因
        /// </summary>
        public static async Task OpenInvoice(ApplyInvoiceRequestVModel param, ApplyInvoiceResultVModel result)
        {
            if (param == null || param.OrderId <= 0) throw new MessageException("开票参数错误");
            var db = DbConnectHelper.Db;
            long cid = param.OrderId;
            var now = DateTime.Now;
            // Success needs a non-null result, at least one invoice record and an empty ErrMsg;
            // records that come with an error message still count as a failure.
            bool success = result != null && (result.InvoiceRecrods?.Count ?? 0) > 0 && result.ErrMsg.IsNullOrEmpty();
            if (!success)
            {
                // With a null result, the null-conditional yields null, which is not false, so the
                // remark becomes "开票异常"; only a non-empty ErrMsg is stored verbatim.
                string err = result?.ErrMsg.IsNullOrEmpty() != false ? "开票异常" : result.ErrMsg;
                await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { InvoiceStatus = ConsumptionInvoiceFailedOrRed, InvoiceRemark = err, ModifiedOn = now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                return;
            }
            // Each record falls back to the request when a field is missing: a default type takes
            // param.InvoiceType, and a time of MinValue takes now. An amount of 0 takes the
            // request amount, so a record with 0 against a request of 100 is stored as 100.
            var records = result.InvoiceRecrods.Select(t => new ConsumptionInvoiceResultVModel
            {
                InvoiceRecordId = t.InvoiceRecordId,
                InvoiceType = (int)(t.InvoiceType == default ? param.InvoiceType : t.InvoiceType),
                InvoiceStatus = (int)t.InvoiceStatus,
                InvoiceAmount = t.InvoiceAmount > 0 ? t.InvoiceAmount : param.InvoiceAmount,
                QrCode = t.QrCode,
                InvoiceTime = t.InvoiceTime == DateTime.MinValue ? now : t.InvoiceTime
            }).ToList();
            string json = JsonConvert.SerializeObject(records);
            // The header type and money come from the request, not from the summed records.
            int invoiceType = (int)param.InvoiceType;
            decimal amount = param.InvoiceAmount;
            // 页面回调传的是开票前的请求（StaffId 为 0），与开票对话框一样按当前登录员工记
            long staffId = param.StaffId > 0 ? param.StaffId : ServiceContext.Current?.User?.StaffId ?? 0;
            // The name is looked up in the staff cache only for a positive id; staff id 0 stores a
            // null name.
            string staffName = staffId > 0 ? DataCache.Instance.GetStaffById(staffId)?.StaffName : null;
            await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo
            {
                InvoiceStatus = ConsumptionInvoiceOpened,
                InvoiceType = invoiceType,
                InvoiceMoney = amount,
                InvoiceResult = json,
                InvoiceRemark = string.Empty,
                OpenInvoiceStaffId = staffId,
                OpenInvoiceStaffName = staffName,
                OpenInvoiceTime = now,
                ModifiedOn = now
            }).Where(t => t.Id == cid).ExecuteCommandAsync();
            // The notice is sent only on success; the failure branch returns earlier without
            // notifying.
            ConsumptionService.NotifyConsumptionChanged(cid);
        }

        /// <summary>
        /// 记录消费单的发票已红冲：开票状态改为已红冲（可重新开票），开票记录的状态改为已作废
        /// </summary>
        public static async Task InvoiceFlushRed(long consumptionId)
        {
            var db = DbConnectHelper.Db;
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null) throw new MessageException("消费单不存在");
            // A blank InvoiceResult, or JSON that deserializes to null, gives an empty list, so
            // the update below still runs and stores "[]".
            var records = consumption.InvoiceResult.IsNullOrWhiteSpace()
                ? new List<ConsumptionInvoiceResultVModel>()
                : JsonConvert.DeserializeObject<List<ConsumptionInvoiceResultVModel>>(consumption.InvoiceResult) ?? new List<ConsumptionInvoiceResultVModel>();
            // Every stored record is marked cancelled, not just the latest one.
            records.ForEach(t => t.InvoiceStatus = (int)Models.Enums.Invoice.InvoiceStatus.Cancel);
            string json = JsonConvert.SerializeObject(records);
            var now = DateTime.Now;
            await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { InvoiceStatus = ConsumptionInvoiceFailedOrRed, InvoiceResult = json, ModifiedOn = now })
                .Where(t => t.Id == consumptionId).ExecuteCommandAsync();
            ConsumptionService.NotifyConsumptionChanged(consumptionId);
        }

        #endregion
    }
}
