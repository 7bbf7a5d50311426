/*
 * Opens dining bills and supplies the snack bill for a POS device. Both paths build one
 * consumption with one main order through ConsumptionLogic. Both draw a day flow number and a
 * consumption serial number through NextSerialAsync. They then save the bill, the extra order-row
 * fields and the shop cart in one database transaction. AddOrderBySingle refuses an occupied table
 * unless sharing is requested, can fill the cart from a preorder menu, and logs the member in
 * after commit. CreatePOSSnackSettle first reuses the newest open snack bill linked to the
 * device's carts and creates a new one only when none qualifies.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 订单服务：开台建单、快餐机台的当前快餐单
    /// </summary>
    public static partial class OrderService
    {
        /// <summary>
        /// 已结束的订单状态（不再占用桌台）
        /// </summary>
        private static readonly List<DiningOrderStatus> ReleasedOrderStatus = new List<DiningOrderStatus>
        {
            DiningOrderStatus.ClearPaid
        };

        #region 开台

        /// <summary>
        /// 单桌开台：新建消费单与主订单（就餐中），桌台已有未结订单且不拼桌时拒绝；
        /// 带预点菜时把预点菜的菜品放入新单的购物车。返回订单ID
        /// </summary>
        public static async Task<long> AddOrderBySingle(AddOrderVModel param)
        {
            // Rejects a missing parameter or a table id of zero or less before any database
            // access.
            if (param == null || param.TableId <= 0) throw new MessageException("开台参数错误！");
            var db = DbConnectHelper.Db;
            long tableId = param.TableId;
            // Only tables with StatusCode 1 are found, so a table with any other status code is
            // reported as not existing.
            var table = await db.Queryable<BiDiningTableInfo>().Where(t => t.DiningTableId == tableId && t.StatusCode == 1).FirstAsync();
            if (table == null) throw new MessageException("桌台不存在");

            var released = ReleasedOrderStatus;
            // A table is busy when it has any order with StatusCode 1, IsClearTable 0 and a status
            // before ClearPaid; with TableShare set, a busy table still gets another bill.
            var busy = await db.Queryable<PosOrderInfo>()
                .Where(t => t.TableId == tableId && t.StatusCode == 1 && t.IsClearTable == 0 && !released.Contains(t.OrderStatus) && t.OrderStatus < DiningOrderStatus.ClearPaid)
                .AnyAsync();
            if (busy && !param.TableShare) throw new MessageException($"桌台【{table.TableName}】已开台");

            // The bill and the order share this one timestamp, while the business date comes from
            // the cache, so it can differ from the calendar date of now.
            var now = DateTime.Now;
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            // Both ids are generated first because the order refers to the consumption
            // (ConsumptionId) and the consumption refers back to the order (MainOrderId).
            long cid = ConsumptionLogic.GetSnowFlakeId();
            long oid = ConsumptionLogic.GetSnowFlakeId();
            // Floor, waiter and creator names are looked up once, outside the transaction; an id
            // of zero or less, or an id that matches no row, leaves the name null.
            var floorName = table.FloorId > 0
                ? (await db.Queryable<BiFloorInfo>().Where(t => t.FloorId == table.FloorId).FirstAsync())?.FloorName
                : null;
            var waiterName = param.WaiterId > 0
                ? (await db.Queryable<BiStaffInfo>().InSingleAsync(param.WaiterId))?.StaffDisplayName
                : null;
            var createdName = param.CreateBy > 0
                ? (await db.Queryable<BiStaffInfo>().InSingleAsync(param.CreateBy))?.StaffDisplayName
                : null;

            // FlowNo is drawn here and copied to the consumption below, so both rows carry the
            // same number; the timespan falls back to the cache's current one, or 0 when there is
            // none.
            var orderData = new OrderData
            {
                Id = oid,
                BrandId = ShopConfig.Instance.BrandId,
                OrgId = ShopConfig.Instance.OrgId,
                ShopCode = ShopConfig.Instance.ShopCode,
                ShopName = ShopConfig.Instance.ShopName,
                BusinessDate = businessDate,
                ConsumptionId = cid,
                TableId = table.DiningTableId,
                TableName = table.TableName,
                DisplayTableName = table.TableName,
                FloorId = table.FloorId,
                FloorName = floorName,
                TableCardNo = param.TableCardNo,
                FlowNo = await NewFlowNoAsync(businessDate),
                TableRemarkExtra = param.TableRemarkExtra,
                PeopleNum = param.PeopleNum,
                WaiterId = param.WaiterId,
                IsBanquet = param.IsBanquet ? 1 : 0,
                BanquetType = param.BanquetTypeId,
                TableBanquetNum = param.BanquetNum,
                BusinessTimespanId = param.BusinessTimespanId > 0 ? param.BusinessTimespanId : DataCache.Instance.GetCurrentBusinessTimespan()?.BusinessTimespanId ?? 0,
                OrderSource = param.OrderSource,
                OrderRemark = param.OrderRemark,
                MemberId = param.MemberCard?.MemberId ?? 0,
                MemberName = param.MemberCard?.MemberName,
                MemberMobile = param.MemberCard?.Mobile,
                CreatedOn = now
            };
            // The serial number is drawn separately from the flow number, and each draw saves its
            // counter row at once, outside the transaction below.
            var consumption = new ConsumptionData
            {
                Id = cid,
                BrandId = orderData.BrandId,
                OrgId = orderData.OrgId,
                ShopCode = orderData.ShopCode,
                ShopName = orderData.ShopName,
                SerialNumber = await NewSerialNumberAsync(businessDate),
                FlowNo = orderData.FlowNo,
                BusinessDate = businessDate,
                BillDate = now,
                ConsumptionStatus = DiningOrderStatus.Dining,
                OrderProperty = param.PropertyType,
                OrderSource = param.OrderSource,
                OrderType = param.OrderType,
                PeopleNum = param.PeopleNum,
                TableNames = table.TableName,
                TableIds = table.DiningTableId.ToString(),
                MemberId = param.MemberCard?.MemberId ?? 0,
                MemberName = param.MemberCard?.MemberName,
                MemberMobile = param.MemberCard?.Mobile,
                CardId = param.MemberCard?.CardId ?? 0,
                TableBanquetNum = param.BanquetNum,
                BanquetType = param.BanquetTypeId,
                Remark = param.OrderRemark,
                MainOrderId = oid,
                CreatedName = createdName,
                CreatedOn = now,
                ModifiedOn = now
            };
            // The bill model starts with empty payments, promotions, deposits, fees and items, and
            // holds exactly one main order.
            var logic = ConsumptionLogic.CreateConsumptionLogic(consumption, new List<ConsumptionPayVModel>(), new List<ConsumptionPromoData>(), new List<ConsumptionDepositData>(),
                new List<OrderModel> { new OrderModel(orderData, new List<OrderFeeData>(), new List<OrderItemData>()) });

            // The preorder menu is read before the transaction, so an unknown id aborts the open
            // before the bill is saved.
            PosPreorderMenuInfo preOrderMenu = null;
            if (param.PreOrderMenuId > 0)
            {
                preOrderMenu = await new PreOrderMenuService().GetById(param.PreOrderMenuId);
                if (preOrderMenu == null) throw new MessageException("预点菜不存在");
            }

            var result = await db.UseTranAsync(async () =>
            {
                // Saves the bill first, then writes the open-table log entry with the creator and
                // the authorizer id.
                await ConsumptionDbMapper.SaveAsync(db, logic, param.CreateBy, createdName);
                await ConsumptionService.AddOperationLogAsync(db, consumption, LogOperationType.OpenTable, "开台", $"开台：{table.TableName}，{param.PeopleNum}人", param.CreateBy, createdName, param.AuthId, null);
                // Sets the Dining status, order type and property, table remark, waiter name, card
                // and bill date on the saved order row; because this runs inside the same
                // transaction, a failure here rolls back the whole open.
                await db.Updateable<PosOrderInfo>()
                    .SetColumns(t => new PosOrderInfo
                    {
                        OrderStatus = DiningOrderStatus.Dining,
                        OrderType = (int)param.OrderType,
                        OrderProperty = (int)param.PropertyType,
                        TableRemark = param.TableRemark,
                        WaiterName = waiterName,
                        CardId = consumption.CardId,
                        BillDate = now
                    })
                    .Where(t => t.Id == oid).ExecuteCommandAsync();
                // A preorder with blank content adds no cart; otherwise the cart is tied only to
                // the bill, with no device or terminal, and gets the preorder content unchanged.
                if (preOrderMenu != null && !preOrderMenu.Content.IsNullOrWhiteSpace())
                {
                    await db.Insertable(new PosShopCartInfo
                    {
                        Id = ConsumptionLogic.GetSnowFlakeId(),
                        StatusCode = 1,
                        ConsumptionId = cid,
                        OrderType = 1,
                        Content = preOrderMenu.Content,
                        CreatedOn = now
                    }).ExecuteCommandAsync();
                }
            });
            // Any failure inside the transaction becomes a message exception that carries the
            // transaction's error text.
            if (!result.IsSuccess) throw new MessageException("开台失败：" + result.ErrorMessage);
            // 开台登录的会员卡与点单页登录一样写入（卡种、等级与卡信息 json）
            if (param.MemberCard != null)
                await (await ConsumptionService.CreateConsumptionServiceByConsumptionId(cid)).MemberLogin(param.MemberCard, param.LoginType, false);
            // The change notice is sent only after the commit and the member login, so listeners
            // see the finished bill.
            ConsumptionService.NotifyConsumptionChanged(cid);
            return oid;
        }

        /// <summary>
        /// 流水类型：消费单
        /// </summary>
        private const int SerialNumberTypeConsumption = 0;

        /// <summary>
        /// 新消费单流水号：取消费单流水（pos_order_serial_number，流水类型 0）的下一个号，营业日期变了从 1 重新开始；
        /// 流水号 = 前缀（营业日期 yyyyMMdd）+ 4 位序号
        /// </summary>
        private static async Task<string> NewSerialNumberAsync(DateTime businessDate)
        {
            // Restarts at 1 on a new business day and otherwise adds one. For example, the seventh
            // bill of the day gets the business date as yyyyMMdd followed by 0007; past 9999 the
            // "0000" format grows to five digits.
            var serial = await NextSerialAsync(SerialNumberTypeConsumption, businessDate, last => last + 1, 1);
            return serial.SerialNumberPrefix + serial.LastSerial.ToString("0000");
        }

        /// <summary>
        /// 新单的流水号（今日第几个流水，SerialNumberType.DayFlowNo）：按流水号设置的范围（未设时 1-9999）取号，位数为范围上限的位数；
        /// 固定（SerialNumberType 1）每个营业日从范围下限起，随机（0）每个营业日从范围内的随机号起；之后逐个递增，超过上限回到下限
        /// </summary>
        private static async Task<string> NewFlowNoAsync(DateTime businessDate)
        {
            var config = DataCache.Instance.OnlineConfig;
            // min is at least 1, and a max below min falls back to 9999. For example, a range of
            // 0..0 gives 1..9999, and a range of 10..500 stays 10..500.
            int min = Math.Max(config.SerialNumberRangeMin, 1);
            int max = config.SerialNumberRangeMax >= min ? config.SerialNumberRangeMax : 9999;
            // Fixed numbering (type 1) starts each day at min; any other type starts at a random
            // number from min to max inclusive, because Next excludes its upper bound.
            long first = config.SerialNumberType == 1 ? min : Random.Shared.Next(min, max + 1);
            // After the first draw of the day, the number goes up by one and wraps to min once it
            // reaches max or falls outside the range; with 10..500, 499 becomes 500 and then 10.
            var serial = await NextSerialAsync((int)DALLALIN.RMS.Models.Enums.SerialNumberType.DayFlowNo, businessDate,
                last => last < min || last >= max ? min : last + 1, first);
            // Padded to the number of digits in max: with max 500, 7 becomes "007"; with the
            // default 9999, 42 becomes "0042".
            return serial.LastSerial.ToString().PadLeft(max.ToString().Length, '0');
        }

        /// <summary>
        /// 取一类流水（pos_order_serial_number）的下一个号并保存：营业日期变了从 first 重新开始，否则按 next 由上一个号得出
        /// </summary>
        internal static async Task<PosOrderSerialNumberInfo> NextSerialAsync(int serialNumberType, DateTime businessDate, Func<long, long> next, long first)
        {
            var db = DbConnectHelper.Db;
            var day = businessDate.Date;
            // There is one counter row per serial type, and the first call for a type creates it.
            var serial = await db.Queryable<PosOrderSerialNumberInfo>().Where(t => t.SerialNumberType == serialNumberType).FirstAsync();
            bool isNew = serial == null;
            serial ??= new PosOrderSerialNumberInfo { Id = ConsumptionLogic.GetSnowFlakeId(), SerialNumberType = serialNumberType };
            // A counter last used on another day restarts at first; otherwise next turns the
            // previous number into the new one. The date and the yyyyMMdd prefix are then set to
            // the current business day.
            serial.LastSerial = serial.SerialDate.Date != day ? first : next(serial.LastSerial);
            serial.SerialDate = day;
            serial.SerialNumberPrefix = day.ToString("yyyyMMdd");
            // Inserts or updates depending on whether the row already existed; the returned entity
            // carries the new number and prefix.
            if (isNew)
                await db.Insertable(serial).ExecuteCommandAsync();
            else
                await db.Updateable(serial).ExecuteCommandAsync();
            return serial;
        }

        #endregion

        #region 快餐

        /// <summary>
        /// 取本设备（客户端标识 + 机台）当前的快餐单服务（含购物车）：设备购物车所属的未结账快餐单；
        /// 没有时新建一张快餐消费单（待点单）并建立该设备的购物车；新单为堂食，该设备设置了快餐整单外带默认选择（IsEntireOrderPack）时为外带。
        /// snackTakeNumber 为新单的取餐号；lockCart 为 true 时购物车锁定在本设备
        /// </summary>
        public static async Task<ConsumptionService> CreatePOSSnackSettle(string clientId, long terminalId, string snackTakeNumber = null, bool lockCart = false)
        {
            var db = DbConnectHelper.Db;
            // Newest carts come first, and hung carts and carts with StatusCode other than 1 are
            // excluded; the loop returns on the first cart whose bill qualifies.
            var carts = await db.Queryable<PosShopCartInfo>()
                .Where(t => t.DeviceSn == clientId && t.TerminalId == terminalId && t.IsHang == 0 && t.StatusCode == 1)
                .OrderByDescending(t => t.CreatedOn).ToListAsync();
            foreach (var cart in carts)
            {
                long consumptionId = cart.ConsumptionId;
                var current = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
                // Skips carts whose bill is missing, inactive, not a snack bill, or already at
                // ClearPaid or later; those carts are left as they are.
                if (current == null || current.StatusCode != 1
                    || current.OrderProperty != (int)OrderPropertyType.Snack
                    || current.ConsumptionStatus >= (int)DiningOrderStatus.ClearPaid) continue;
                var today = DataCache.Instance.CurrentBusinessDate.Date;
                // Only bills still in TakeOrder are moved; a bill that already has ordered items
                // keeps its original business date.
                if (current.ConsumptionStatus == (int)DiningOrderStatus.TakeOrder && current.BusinessDate.Date < today)
                {
                    // 日结后仍未点单的快餐单归入当前营业日
                    await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.BusinessDate == today).Where(t => t.Id == consumptionId).ExecuteCommandAsync();
                    // Its orders are moved as well, so they keep the same business date as the
                    // consumption.
                    await db.Updateable<PosOrderInfo>().SetColumns(t => t.BusinessDate == today).Where(t => t.ConsumptionId == consumptionId).ExecuteCommandAsync();
                }
                // This only ever sets LockStatus to 1; passing false for lockCart does not unlock
                // a cart that is already locked.
                if (lockCart && cart.LockStatus != 1)
                {
                    long cartId = cart.Id;
                    await db.Updateable<PosShopCartInfo>().SetColumns(t => t.LockStatus == 1).Where(t => t.Id == cartId).ExecuteCommandAsync();
                }
                // The bill of the newest qualifying cart is reused instead of creating another
                // one.
                return await ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionId);
            }

            var now = DateTime.Now;
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            long cid = ConsumptionLogic.GetSnowFlakeId();
            long oid = ConsumptionLogic.GetSnowFlakeId();
            // The device's local config decides whether the whole new bill is dine-in or takeaway.
            var orderType = DataCache.Instance.GetLocalConfig(clientId).IsEntireOrderPack ? OrderType.TakeAway : OrderType.堂食;
            // A snack order has no table, one person and POS as its source; the optional take
            // number is set on both the order and the consumption.
            var orderData = new OrderData
            {
                Id = oid,
                BrandId = ShopConfig.Instance.BrandId,
                OrgId = ShopConfig.Instance.OrgId,
                ShopCode = ShopConfig.Instance.ShopCode,
                ShopName = ShopConfig.Instance.ShopName,
                BusinessDate = businessDate,
                ConsumptionId = cid,
                PeopleNum = 1,
                OrderSource = OrderSourceType.POS,
                SnackTakeNumber = snackTakeNumber,
                FlowNo = await NewFlowNoAsync(businessDate),
                BusinessTimespanId = DataCache.Instance.GetCurrentBusinessTimespan()?.BusinessTimespanId ?? 0,
                CreatedOn = now
            };
            var consumption = new ConsumptionData
            {
                Id = cid,
                BrandId = orderData.BrandId,
                OrgId = orderData.OrgId,
                ShopCode = orderData.ShopCode,
                ShopName = orderData.ShopName,
                SerialNumber = await NewSerialNumberAsync(businessDate),
                FlowNo = orderData.FlowNo,
                BusinessDate = businessDate,
                BillDate = now,
                ConsumptionStatus = DiningOrderStatus.TakeOrder,
                OrderProperty = OrderPropertyType.Snack,
                OrderType = orderType,
                OrderSource = OrderSourceType.POS,
                PeopleNum = 1,
                SnackTakeNumber = snackTakeNumber,
                MainOrderId = oid,
                CreatedOn = now,
                ModifiedOn = now
            };
            var logic = ConsumptionLogic.CreateConsumptionLogic(consumption, new List<ConsumptionPayVModel>(), new List<ConsumptionPromoData>(), new List<ConsumptionDepositData>(),
                new List<OrderModel> { new OrderModel(orderData, new List<OrderFeeData>(), new List<OrderItemData>()) });
            // Saves the bill without creator details, sets the order row to TakeOrder with its
            // type, snack property and bill date, and creates the device cart with an empty JSON
            // array, all in one transaction.
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, logic);
                await db.Updateable<PosOrderInfo>()
                    .SetColumns(t => new PosOrderInfo { OrderStatus = DiningOrderStatus.TakeOrder, OrderType = (int)orderType, OrderProperty = (int)OrderPropertyType.Snack, BillDate = now })
                    .Where(t => t.Id == oid).ExecuteCommandAsync();
                await db.Insertable(new PosShopCartInfo
                {
                    Id = ConsumptionLogic.GetSnowFlakeId(),
                    StatusCode = 1,
                    ConsumptionId = cid,
                    OrderType = 1,
                    TerminalId = terminalId,
                    DeviceSn = clientId,
                    Content = "[]",
                    LockStatus = lockCart ? 1 : 0,
                    CreatedOn = now
                }).ExecuteCommandAsync();
            });
            if (!result.IsSuccess) throw new MessageException("创建快餐单失败：" + result.ErrorMessage);
            // The service is built from the cart just created, the same way as on the reuse path.
            return await ConsumptionService.CreateConsumptionServiceFromShopCart(cid);
        }

        #endregion
    }
}
