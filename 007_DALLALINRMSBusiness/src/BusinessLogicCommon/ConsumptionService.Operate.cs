/*
 * Implements whole-consumption operations: full return, re-settlement, restoring an order to a
 * device cart, table grouping and ungrouping, round-off promos and the authorizer's daily amount
 * check. Most paths load a ConsumptionLogic by consumption id and change it in memory. They then
 * write it through ConsumptionDbMapper.SaveAsync, along with direct column updates, a snapshot and
 * an operation log, inside one UseTranAsync transaction, and turn a failed result into a
 * MessageException. Grouping and ungrouping accept a caller's connection and join its open
 * transaction instead of starting their own. Both end in RefreshConsumptionTablesAsync, which
 * rebuilds the table fields and saves the amounts again.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：退单、反结账、恢复购物车、联台、抹零、授权额度检查
    /// </summary>
    public partial class ConsumptionService
    {
        #region 退单

        /// <summary>
        /// 整单退单：全部菜品标记退菜，现金等线下支付全额退款（存在线上支付时拒绝），会员卡储值支付的余额退回卡上，
        /// 消费单与订单改为已退单，记录快照与操作日志
        /// </summary>
        public static async Task ReturnOrder(ReturnOrderParamVModel param)
        {
            var logic = await CreateConsumptionLogicByConsumptionId(param.ConsumptionId);
            var consumption = logic.Consumption;
            // Consumptions that are already returned or cancelled are rejected before any refund
            // happens.
            if (consumption.ConsumptionStatus == DiningOrderStatus.BackOrdered) throw new MessageException("订单已退单");
            if (consumption.ConsumptionStatus == DiningOrderStatus.Cancel) throw new MessageException("订单已取消");
            // Only successful payments with a positive paid amount are refunded; failed or zero
            // lines are left as they are.
            var successPays = logic.Pays.Where(t => t.Pay.IsSuccessPay && t.Pay.PaidAmount > 0).ToList();
            // A payment counts as online if it is flagged from online or carries a third-party
            // trade number, and a single such payment stops the whole return.
            if (successPays.Any(t => t.Pay.IsFromOnline == 1 || !t.Pay.ThirdTradeNo.IsNullOrWhiteSpace()))
            {
                throw new MessageException("订单存在线上支付，请先撤销线上支付再退单");
            }
            var service = new ConsumptionService { OrderLogic = logic };
            foreach (var pay in successPays.Select(t => t.Pay))
            {
                // Card balance refunds run one per successful payment, for its full paid amount,
                // before the transaction below opens.
                await service.RefundCardBalanceAsync(pay, pay.PaidAmount, "退单");
            }

            var now = DateTime.Now;
            // The snapshot is serialized before items are marked returned, so it records the order
            // as it stood before the return.
            string snapshot = ConsumptionLogic.SerializeAmountLogic(logic);
            foreach (var item in logic.OrderItems)
            {
                // MarkReturn recurses into sub-items, so set dishes and their children are all
                // flagged.
                MarkReturn(item, param, now);
            }
            consumption.ConsumptionStatus = DiningOrderStatus.BackOrdered;
            // 退单的账单时间为退单时间
            consumption.BillDate = now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                // 先退款，消费单按退款后的已付与收入保存
                foreach (var pay in successPays.Select(t => t.Pay))
                {
                    // Each payment is refunded in full, under the consumption's business date and
                    // the same timestamp used for the bill date.
                    await RefundPayAsync(db, pay, pay.PaidAmount, consumption.BusinessDate, now, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                }
                await ConsumptionDbMapper.SaveAsync(db, logic, param.OperatorId, param.OperatorName);
                long cid = consumption.Id;
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo { ReturnStatus = 1, CancelReason = param.ReasonName, CancelReasonId = param.ReasonId, CancelTime = now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                // Only active orders (StatusCode 1) of this consumption are marked returned;
                // inactive order rows keep their status.
                await db.Updateable<PosOrderInfo>()
                    .SetColumns(t => new PosOrderInfo { OrderStatus = DiningOrderStatus.BackOrdered, BillDate = now, ReturnStatus = 1, CancelReason = param.ReasonName, CancelReasonId = param.ReasonId, CancelTime = now, ModifiedOn = now })
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
                await AddSnapshotAsync(db, consumption, snapshot, ConsumptionSnapshotType.ReturnOrder, param.ReasonId, param.ReasonName, param.AuthId, param.AuthName, param.OperatorId, param.OperatorName, 0);
                await AddOperationLogAsync(db, consumption, LogOperationType.ReturnOrder, "退单", $"退单，原因：{param.ReasonName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("退单失败：" + result.ErrorMessage);
            // The upload notice is reached only when the transaction succeeded, because a failure
            // throws on the line before.
            NotifyUpload(consumption.Id);
        }

        /// <summary>
        /// Recursion stops at an item already flagged, so an item that is already returned is not
        /// walked again and its sub-items are not visited.
        /// </summary>
        private static void MarkReturn(OrderItemData item, ReturnOrderParamVModel param, DateTime now)
        {
            if (item.IsReturn == 1) return;
            item.IsReturn = 1;
            foreach (var sub in item.AllSubItems()) MarkReturn(sub, param, now);
        }

        #endregion

        #region 反结账

        /// <summary>
        /// 快餐反结账：消费单回到快餐已下单，并恢复到本机购物车
        /// </summary>
        public static async Task ReSettleForSnack(ConsumptionReSettleParamVModel param)
        {
            // The cart restore runs only after the re-settle transaction has finished, and it
            // opens its own separate transaction.
            await ReSettleAsync(param, DiningOrderStatus.SnackOrdered);
            await RestoreOrderToShopCart(param.ConsumptionId, param.DeviceSn, param.TerminalId);
        }

        /// <summary>
        /// 正餐反结账：消费单与订单回到已下单
        /// </summary>
        public static async Task ReSettleForStandart(ConsumptionReSettleParamVModel param)
        {
            await ReSettleAsync(param, DiningOrderStatus.Ordered);
        }

        private static async Task ReSettleAsync(ConsumptionReSettleParamVModel param, DiningOrderStatus toStatus)
        {
            var logic = await CreateConsumptionLogicByConsumptionId(param.ConsumptionId);
            var consumption = logic.Consumption;
            // Only consumptions in cleared-paid or left-table status can be re-settled.
            if (consumption.ConsumptionStatus != DiningOrderStatus.ClearPaid && consumption.ConsumptionStatus != DiningOrderStatus.LeftTable)
            {
                throw new MessageException("订单状态非结账状态，无法操作");
            }
            // Only calendar dates are compared. A business date one day before the current
            // business date is cross-day and needs IsCrossDayReSettle; two times on the same date
            // are not.
            bool crossDay = consumption.BusinessDate.Date != DataCache.Instance.CurrentBusinessDate.Date;
            if (crossDay && !param.IsCrossDayReSettle) throw new MessageException("订单不是当前营业日的订单，需要跨日反结账");
            var now = DateTime.Now;
            string snapshot = ConsumptionLogic.SerializeAmountLogic(logic);
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                long cid = consumption.Id;
                // The snapshot id is kept so the re-settle record inserted next can point to it.
                long snapshotId = await AddSnapshotAsync(db, consumption, snapshot, ConsumptionSnapshotType.ReSettlement, param.ReasonId, param.ReasonName, param.AuthId, param.AuthName, param.OperatorId, param.OperatorName, param.TerminalId);
                // The re-settle record copies the previous checkout staff and BillDate as the
                // settle data and starts with IsSettled 0.
                await db.Insertable(new PosResettleConsumptionInfo
                {
                    Id = ConsumptionLogic.GetSnowFlakeId(),
                    ConsumptionId = cid,
                    ConsumptionSerial = consumption.SerialNumber,
                    SnapshotId = snapshotId,
                    BusinessDate = consumption.BusinessDate,
                    AuthorizerId = param.AuthId,
                    AuthorizerName = param.AuthName,
                    ReasonId = param.ReasonId,
                    Reason = param.ReasonName,
                    OperatorId = param.OperatorId,
                    OperatorName = param.OperatorName,
                    OperationTime = now,
                    CreatedOn = now,
                    SettleStaffId = consumption.CheckoutStaffId,
                    SettleStaffName = consumption.CheckoutStaffName,
                    SettleTime = consumption.BillDate,
                    IsSettled = 0
                }).ExecuteCommandAsync();
                int crossDayFlag = crossDay ? 1 : 0;
                // ResettleCount is incremented in SQL from the stored value, so repeated
                // re-settles count 0, 1, 2. The cross-day flag stored is 1 or 0.
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo { ConsumptionStatus = (int)toStatus, ResettleCount = t.ResettleCount + 1, LastResettleTime = now, IsCrossDayResettle = crossDayFlag, ModifiedOn = now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                // Active orders return to the target status and get IsClearTable 0 and their own
                // ResettleCount increment.
                await db.Updateable<PosOrderInfo>()
                    .SetColumns(t => new PosOrderInfo { OrderStatus = toStatus, IsClearTable = 0, ResettleCount = t.ResettleCount + 1, ModifiedOn = now })
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
                await AddOperationLogAsync(db, consumption, LogOperationType.ReSettle, "反结账", $"反结账，原因：{param.ReasonName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("反结账失败：" + result.ErrorMessage);
            NotifyUpload(consumption.Id);
        }

        #endregion

        #region 恢复购物车

        /// <summary>
        /// 把订单恢复到设备的购物车：清除该订单的挂单记录，建立（或更新）该设备、机台的购物车记录并锁定
        /// </summary>
        public static async Task RestoreOrderToShopCart(long consumptionId, string deviceSn, long terminalId)
        {
            var db = Db;
            // The consumption is read before the transaction, only to check that it exists and to
            // take its OrderType.
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null) throw new MessageException("消费单不存在");
            var result = await db.UseTranAsync(async () =>
            {
                // Active hang records of the consumption are set to StatusCode 0, so the order is
                // no longer held once it is back in a cart.
                await db.Updateable<PosHangOrderInfo>().SetColumns(t => t.StatusCode == 0)
                    .Where(t => t.ConsumptionId == consumptionId && t.StatusCode == 1).ExecuteCommandAsync();
                var cart = await db.Queryable<PosShopCartInfo>().Where(t => t.ConsumptionId == consumptionId && t.StatusCode == 1).FirstAsync();
                // An existing active cart for the consumption is reused. Otherwise a new one
                // starts with content "[]", and an OrderType of 0 is stored as 1.
                cart ??= new PosShopCartInfo
                {
                    Id = ConsumptionLogic.GetSnowFlakeId(),
                    StatusCode = 1,
                    ConsumptionId = consumptionId,
                    OrderType = consumption.OrderType == 0 ? 1 : consumption.OrderType,
                    Content = "[]",
                    CreatedOn = DateTime.Now
                };
                // Whatever its earlier state, the cart ends up not hung and locked to this device
                // and terminal.
                cart.IsHang = 0;
                cart.DeviceSn = deviceSn;
                cart.TerminalId = terminalId;
                cart.LockStatus = 1;
                // Storageable inserts the cart when it is new and updates it by primary key when
                // it exists.
                await db.Storageable(cart).ExecuteCommandAsync();
            });
            if (!result.IsSuccess) throw new MessageException("恢复购物车失败：" + result.ErrorMessage);
        }

        #endregion

        #region 联台

        /// <summary>
        /// 联台：第一个桌台的订单为主单，其余桌台的订单并入主单的消费单，原消费单取消
        /// </summary>
        public static async Task GroupOrders(GroupOrdersParamVModel param)
        {
            // The first table becomes the main order and the rest are added to it, so the list
            // order decides which consumption survives.
            if (param?.Tables == null || param.Tables.Count < 2) throw new MessageException("联台至少需要2个桌台");
            await AddGroupOrders(new GroupAddOrdersParamVModel
            {
                OperatorId = param.OperatorId,
                OperatorName = param.OperatorName,
                AuthId = param.AuthId,
                AuthName = param.AuthName,
                MainOrder = param.Tables[0],
                Tables = param.Tables.Skip(1).ToList()
            });
        }

        /// <summary>
        /// 联台加台：加入的桌台没有订单时先开台；加入的订单改属主单的消费单，编为联台序号；原消费单没有其他订单时取消；重算主消费单。
        /// db 为调用方的连接：其中已有事务时在该事务中执行（由调用方提交），否则自开事务
        /// </summary>
        public static async Task AddGroupOrders(GroupAddOrdersParamVModel param, ISqlSugarClient db = null)
        {
            if (param?.MainOrder == null) throw new MessageException("联台主台数据异常");
            db ??= Db;
            // Tables without an order are opened first, each as a standard POS order with one
            // guest. The new order id is written back onto the table entry before the transaction
            // below begins.
            foreach (var table in param.Tables?.Where(t => t.OrderId <= 0) ?? [])
            {
                table.OrderId = await OrderService.AddOrderBySingle(new AddOrderVModel
                {
                    TableId = table.TableId,
                    PeopleNum = 1,
                    CreateBy = param.OperatorId,
                    OrderSource = OrderSourceType.POS,
                    PropertyType = OrderPropertyType.Standard
                });
            }
            long mainOrderId = param.MainOrder.OrderId;
            var mainOrder = await db.Queryable<PosOrderInfo>().InSingleAsync(mainOrderId);
            if (mainOrder == null) throw new MessageException("联台主台数据异常");
            long mainCid = mainOrder.ConsumptionId;
            // The main order is excluded and duplicates are removed. If only the main table is
            // left, the call fails.
            var addOrderIds = param.Tables.Where(t => t.OrderId != mainOrderId).Select(t => t.OrderId).Distinct().ToList();
            if (addOrderIds.Count == 0) throw new MessageException("请选择要联台的桌台");
            var addOrders = await db.Queryable<PosOrderInfo>().Where(t => addOrderIds.Contains(t.Id)).ToListAsync();
            // Every requested order must exist, or the whole call is rejected before any write.
            if (addOrders.Count != addOrderIds.Count) throw new MessageException("联台的订单不存在");
            // An order already in the main consumption means that table is already grouped.
            if (addOrders.Any(t => t.ConsumptionId == mainCid)) throw new MessageException("选中的桌台已是联台状态");

            var work = async () =>
            {
                // MaxAsync gives 0 when no active order of the main consumption has a group
                // serial, which marks a first grouping.
                int serial = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == mainCid && t.StatusCode == 1).MaxAsync(t => t.GroupSerial);
                if (serial == 0)
                {
                    // On first grouping the main order gets serial 1 and becomes group main, and
                    // the added orders follow from 2. Example: an existing max of 3 and two added
                    // orders gives them 4 and 5.
                    serial = 1;
                    await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { IsGroupMain = 1, GroupSerial = 1 }).Where(t => t.Id == mainOrderId).ExecuteCommandAsync();
                }
                var oldCids = addOrders.Select(t => t.ConsumptionId).Distinct().ToList();
                foreach (var order in addOrders)
                {
                    long oid = order.Id;
                    int groupSerial = ++serial;
                    await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { ConsumptionId = mainCid, IsGroupMain = 0, GroupSerial = groupSerial, ModifiedOn = DateTime.Now })
                        .Where(t => t.Id == oid).ExecuteCommandAsync();
                    // Dish and fee rows follow their order to the main consumption.
                    await db.Updateable<PosOrderDishInfo>().SetColumns(t => t.ConsumptionId == mainCid).Where(t => t.OrderId == oid).ExecuteCommandAsync();
                    await db.Updateable<PosOrderFeeInfo>().SetColumns(t => t.ConsumptionId == mainCid).Where(t => t.OrderId == oid).ExecuteCommandAsync();
                }
                // Old consumption ids are collected before the loop and de-duplicated, so two
                // added orders from the same consumption move its payments and promos once.
                foreach (long oldCid in oldCids)
                {
                    long cid = oldCid;
                    // Payments, promos, deposits and active carts of each old consumption move to
                    // the main one.
                    await db.Updateable<PosConsumptionPayInfo>().SetColumns(t => t.ConsumptionId == mainCid).Where(t => t.ConsumptionId == cid).ExecuteCommandAsync();
                    await db.Updateable<PosConsumptionPromoInfo>().SetColumns(t => t.ConsumptionId == mainCid).Where(t => t.ConsumptionId == cid).ExecuteCommandAsync();
                    await db.Updateable<PosConsumptionDepositInfo>().SetColumns(t => t.ConsumptionId == mainCid).Where(t => t.ConsumptionId == cid).ExecuteCommandAsync();
                    await db.Updateable<PosShopCartInfo>().SetColumns(t => t.ConsumptionId == mainCid).Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
                    bool hasOrders = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == cid && t.StatusCode == 1).AnyAsync();
                    // An old consumption is cancelled only when no active order is left in it; one
                    // that still has other orders stays open.
                    if (!hasOrders)
                    {
                        await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { ConsumptionStatus = (int)DiningOrderStatus.Cancel, StatusCode = 0, CancelReason = "联台", CancelTime = DateTime.Now })
                            .Where(t => t.Id == cid).ExecuteCommandAsync();
                    }
                }
                // The main consumption's table list, people count and amounts are rebuilt after
                // all the moves.
                await RefreshConsumptionTablesAsync(db, mainCid, param.OperatorId, param.OperatorName);
                var main = await db.Queryable<PosConsumptionInfo>().InSingleAsync(mainCid);
                await AddOperationLogAsync(db, Map(main), LogOperationType.CombineTable, "联台", "联台：" + string.Join(",", addOrders.Select(t => t.TableName)), param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            };
            // When the caller's connection already has a transaction, work runs inside it and
            // commit or rollback is left to the caller, so exceptions propagate unchanged.
            if (db.Ado.IsAnyTran())
            {
                await work();
                return;
            }
            var result = await db.UseTranAsync(work);
            // A MessageException raised inside work keeps its own message; any other failure uses
            // the transaction's error message.
            if (!result.IsSuccess) throw new MessageException("联台失败：" + (result.ErrorException is MessageException ? result.ErrorException.Message : result.ErrorMessage));
        }

        /// <summary>
        /// 取消联台：指定订单移出消费单（主单不可移出）。createConsumption 为 true 时每张订单各建一张新消费单
        /// （复制原消费单的门店、营业日、订单属性）；为 false 时只移出（由调用方并入其他消费单）。重算原消费单
        /// </summary>
        public static async Task RemoveGroupOrder(long consumptionId, List<long> orderIds, bool createConsumption = true, ISqlSugarClient db = null)
        {
            // A null or empty id list returns at once, without reading the consumption.
            if (orderIds == null || orderIds.Count == 0) return;
            db ??= Db;
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null) throw new MessageException("消费单不存在");
            // A list that includes the main order is rejected before any write.
            if (orderIds.Contains(consumption.MainOrderId)) throw new MessageException("主台订单不能取消联台");
            // Ids that do not belong to this consumption, or whose orders are inactive, are
            // ignored silently.
            var orders = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == consumptionId && orderIds.Contains(t.Id) && t.StatusCode == 1).ToListAsync();
            var work = async () =>
            {
                foreach (var order in orders)
                {
                    // newCid stays 0 when createConsumption is false, so the order, dish and fee
                    // rows are written with ConsumptionId 0.
                    long newCid = 0;
                    if (createConsumption)
                    {
                        newCid = ConsumptionLogic.GetSnowFlakeId();
                        // The new consumption copies the original's fields with a new id. Its
                        // serial is the original serial plus "-" plus the order's group serial, so
                        // S100 with serial 2 gives S100-2. This order becomes its main order, and
                        // all paid amounts are reset to 0.
                        var copy = ConsumptionDbMapper.Map<PosConsumptionInfo>(consumption);
                        copy.Id = newCid;
                        copy.SerialNumber = consumption.SerialNumber + "-" + order.GroupSerial;
                        copy.MainOrderId = order.Id;
                        copy.CreatedOn = DateTime.Now;
                        copy.ModifiedOn = DateTime.Now;
                        copy.PaidAmount = 0;
                        copy.PaidIncomeAmount = 0;
                        copy.PaidPromoAmount = 0;
                        await db.Insertable(copy).ExecuteCommandAsync();
                    }
                    long oid = order.Id;
                    // A moved order becomes group main only when it received its own consumption.
                    int mainFlag = createConsumption ? 1 : 0;
                    await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { ConsumptionId = newCid, IsGroupMain = mainFlag, GroupSerial = 0, ModifiedOn = DateTime.Now })
                        .Where(t => t.Id == oid).ExecuteCommandAsync();
                    await db.Updateable<PosOrderDishInfo>().SetColumns(t => t.ConsumptionId == newCid).Where(t => t.OrderId == oid).ExecuteCommandAsync();
                    await db.Updateable<PosOrderFeeInfo>().SetColumns(t => t.ConsumptionId == newCid).Where(t => t.OrderId == oid).ExecuteCommandAsync();
                    if (createConsumption) await RefreshConsumptionTablesAsync(db, newCid, 0, null);
                }
                // When at most one active order remains, every group serial on the original
                // consumption is reset to 0.
                bool stillGroup = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == consumptionId && t.StatusCode == 1).CountAsync() > 1;
                if (!stillGroup)
                {
                    await db.Updateable<PosOrderInfo>().SetColumns(t => t.GroupSerial == 0).Where(t => t.ConsumptionId == consumptionId).ExecuteCommandAsync();
                }
                // The original consumption is refreshed last, after all listed orders have left
                // it.
                await RefreshConsumptionTablesAsync(db, consumptionId, 0, null);
            };
            if (db.Ado.IsAnyTran())
            {
                await work();
                return;
            }
            var result = await db.UseTranAsync(work);
            if (!result.IsSuccess) throw new MessageException("取消联台失败：" + result.ErrorMessage);
        }

        /// <summary>
        /// 消费单的桌台信息按其订单重写，并重算金额
        /// </summary>
        private static async Task RefreshConsumptionTablesAsync(ISqlSugarClient db, long consumptionId, long operatorId, string operatorName)
        {
            // Orders are read in group serial order, so the main order with serial 1 comes first
            // in TableIds and TableNames.
            var orders = await db.Queryable<PosOrderInfo>().Where(t => t.ConsumptionId == consumptionId && t.StatusCode == 1).OrderBy(t => t.GroupSerial).ToListAsync();
            var tableIds = string.Join(",", orders.Select(t => t.TableId));
            var tableNames = string.Join(",", orders.Select(t => t.TableName));
            // The people count is the sum over active orders; orders with 2 and 3 guests give 5.
            int people = orders.Sum(t => t.PeopleNum);
            await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { TableIds = tableIds, TableNames = tableNames, PeopleNum = people, OrderNum = orders.Count })
                .Where(t => t.Id == consumptionId).ExecuteCommandAsync();
            // The row is read back after the update, so LoadAsync starts from the new table fields
            // before SaveAsync writes the logic.
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null) return;
            var logic = await ConsumptionDbMapper.LoadAsync(db, consumption);
            await ConsumptionDbMapper.SaveAsync(db, logic, operatorId, operatorName);
        }

        #endregion

        #region 抹零

        /// <summary>
        /// 删除消费单的抹零优惠并重算
        /// </summary>
        public static async Task DelRoundOffPromotionsAsync(long consumptionId, LoginInfo authUser = null)
        {
            var logic = await CreateConsumptionLogicByConsumptionId(consumptionId);
            // If no round-off exists, nothing is removed and the logic is still saved.
            logic.ConsumptionPromos.RemoveAll(t => t.PromoCode == PromotionCode.PresentMaling);
            var db = Db;
            var result = await db.UseTranAsync(async () => await ConsumptionDbMapper.SaveAsync(db, logic, authUser?.StaffId ?? 0, authUser?.DisplayName));
            if (!result.IsSuccess) throw new MessageException("取消抹零失败：" + result.ErrorMessage);
        }

        /// <summary>
        /// 添加抹零优惠（替换已有抹零）并重算；抹零金额不能超过应收
        /// </summary>
        public static async Task AddRoundOffPromotionsAsync(long consumptionId, ConsumptionRoundOffParam param, LoginInfo authUser = null)
        {
            var logic = await CreateConsumptionLogicByConsumptionId(consumptionId);
            // The old round-off is removed and amounts are recalculated first, so the limit check
            // compares against the amount due without the previous round-off.
            logic.ConsumptionPromos.RemoveAll(t => t.PromoCode == PromotionCode.PresentMaling);
            logic.CalcConsumptionAmount();
            // An amount equal to the amount due is allowed; only a larger one fails.
            if (param.Amount > logic.NeedPayAmount) throw new MessageException("抹零金额不能大于应收金额");
            // The new round-off is appended without another recalculation here, and SaveAsync
            // receives the logic with it included.
            logic.ConsumptionPromos.Add(new ConsumptionPromoData
            {
                PromoCode = PromotionCode.PresentMaling,
                PromoType = OrderPromoType.Manual,
                TotalPromoAmount = param.Amount,
                ActivityName = ConsumptionLogic.GetPromoName(PromotionCode.PresentMaling),
                AuthStaffId = authUser?.StaffId ?? 0,
                AuthId = authUser?.StaffId ?? 0,
                Quantity = 1
            });
            var db = Db;
            var result = await db.UseTranAsync(async () => await ConsumptionDbMapper.SaveAsync(db, logic, authUser?.StaffId ?? 0, authUser?.DisplayName));
            if (!result.IsSuccess) throw new MessageException("抹零失败：" + result.ErrorMessage);
        }

        #endregion

        #region 授权额度

        /// <summary>
        /// 授权额度的权限类型（pos_staff_authorizer_amount_map.premission_type，与 RolePermissionLimitType 同值）
        /// </summary>
        private enum AuthorizerPermissionType
        {
            /// <summary>
            /// These numbers must equal the stored permission type values, because
            /// CheckAuthorizerAmountAsync casts the enum to int for the query.
            /// </summary>
            Discount = 1,
            Present = 2,
            Return = 3,
            Reduce = 4,
            FreeOrder = 5,
            RoundOff = 6
        }

        /// <summary>
        /// Lists, for each permission type, the promo codes whose amounts count against that
        /// authorizer's daily limit. Return has no entry, so a lookup with it would throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<AuthorizerPermissionType, PromotionCode[]> PermissionPromoCodes = new()
        {
            [AuthorizerPermissionType.Discount] = new[] { PromotionCode.ItemManualDiscount, PromotionCode.ManualOrderDiscountRate, PromotionCode.UserDiscount, PromotionCode.UserMultiDiscount },
            [AuthorizerPermissionType.Reduce] = new[] { PromotionCode.ItemManualCoupon, PromotionCode.ManualOrderDiscountAmount, PromotionCode.ItemDiscReducePrice },
            [AuthorizerPermissionType.Present] = new[] { PromotionCode.PresentAmount },
            [AuthorizerPermissionType.FreeOrder] = new[] { PromotionCode.ManualFreeOrderAmountPromo },
            [AuthorizerPermissionType.RoundOff] = new[] { PromotionCode.PresentMaling },
        };

        /// <summary>
        /// 手动折扣的授权额度检查：返回空字符串为通过，否则为原因
        /// </summary>
        public static async Task<string> CheckDiscountSpecialPermission(long consumptionId, List<ConsumptionPromoData> allPromos, List<ConsumptionPromoData> currentPromos, LoginInfo authUser)
        {
            // The amount checked is the sum of TotalPromoAmount over the current promos; a null
            // list sums to 0, which passes.
            return await CheckAuthorizerAmountAsync(AuthorizerPermissionType.Discount, consumptionId, (currentPromos ?? new()).Sum(t => t.TotalPromoAmount), authUser);
        }

        /// <summary>
        /// 手动减价的授权额度检查：返回空字符串为通过，否则为原因
        /// </summary>
        public static async Task<string> CheckReduceSpecialPermission(long consumptionId, List<ConsumptionPromoData> allPromos, List<ConsumptionPromoData> currentPromos, LoginInfo authUser)
        {
            return await CheckAuthorizerAmountAsync(AuthorizerPermissionType.Reduce, consumptionId, (currentPromos ?? new()).Sum(t => t.TotalPromoAmount), authUser);
        }

        /// <summary>
        /// 免单的授权额度检查：返回空字符串为通过，否则为原因
        /// </summary>
        public static string CheckFreeOrderSpecialPermission(long consumptionId, decimal amount, LoginInfo authUser)
        {
            // Synchronous form: it blocks until the async check completes and returns its message.
            return CheckAuthorizerAmountAsync(AuthorizerPermissionType.FreeOrder, consumptionId, amount, authUser).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 手动抹零的授权额度检查：返回空字符串为通过，否则为原因
        /// </summary>
        public static async Task<string> CheckManualRoundOffSpecialPermission(long consumptionId, decimal roundOffAmount, LoginInfo authUser)
        {
            return await CheckAuthorizerAmountAsync(AuthorizerPermissionType.RoundOff, consumptionId, roundOffAmount, authUser);
        }

        /// <summary>
        /// 赠菜的授权额度检查：赠送金额 = 各赠送菜品（条目Id→赠送数量）售价 × 数量；返回空字符串为通过，否则为原因
        /// </summary>
        public static async Task<string> CheckPresentItemsSpecialPermission(ConsumptionData consumption, List<ConsumptionPromoData> allPresentPromos, List<OrderItemData> allItems, Dictionary<long, decimal> presentItems, LoginInfo authUser)
        {
            // The presented amount sums each item's price times its quantity, rounded per item.
            decimal amount = 0;
            foreach (var (itemId, num) in presentItems ?? new Dictionary<long, decimal>())
            {
                var item = allItems?.FirstOrDefault(t => t.Id == itemId);
                if (item == null) continue;
                // ItemPrice is used, or ItemOriginPrice when ItemPrice is 0; price 12.5 with
                // quantity 2 adds 25. Ids not found in allItems are skipped.
                amount += ConsumptionLogic.Round((item.ItemPrice == 0 ? item.ItemOriginPrice : item.ItemPrice) * num);
            }
            // A null consumption uses id 0, so no consumption is excluded when the used total is
            // summed.
            return await CheckAuthorizerAmountAsync(AuthorizerPermissionType.Present, consumption?.Id ?? 0, amount, authUser);
        }

        /// <summary>
        /// 授权人当天的额度：超级管理员不限；没有额度记录不限；
        /// 否则 当天其他消费单由其授权的同类优惠合计 + 本次金额 不能超过额度
        /// </summary>
        private static async Task<string> CheckAuthorizerAmountAsync(AuthorizerPermissionType type, long consumptionId, decimal amount, LoginInfo authUser)
        {
            // A missing authorizer fails the check even for a zero amount.
            if (authUser == null || authUser.StaffId <= 0) return "未获取到授权人信息";
            // Super admins and non-positive amounts pass without any database read.
            if (authUser.IsSupperAdmin || amount <= 0) return string.Empty;
            var db = Db;
            // Today is encoded as an eight-digit yyyyMMdd integer to match the limit row's Date
            // column.
            int today = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
            long staffId = authUser.StaffId;
            int permission = (int)type;
            var limit = await db.Queryable<PosStaffAuthorizerAmountMapInfo>()
                .Where(t => t.StaffId == staffId && t.Date == today && t.PremissionType == permission && t.StatusCode == 1).FirstAsync();
            // Having no limit row for today means no limit.
            if (limit == null) return string.Empty;
            var codes = PermissionPromoCodes[type].Select(t => (int)t).ToList();
            var start = DateTime.Today;
            var end = start.AddDays(1);
            // The used amount sums today's active promos with the same codes, authorized by this
            // staff, on other consumptions. Promos on this consumption are excluded, so checking
            // it again does not count its own earlier promos.
            decimal used = await db.Queryable<PosConsumptionPromoInfo>()
                .Where(t => t.AuthId == staffId && t.StatusCode == 1 && t.ConsumptionId != consumptionId && codes.Contains(t.PromoCode) && t.CreatedOn >= start && t.CreatedOn < end)
                .SumAsync(t => t.TotalPromoAmount);
            // With limit 100 and used 80, an amount of 30 gives 110 > 100 and reports 20
            // remaining, while an amount of 20 passes exactly at the limit.
            if (used + amount > limit.Amount)
            {
                // The remaining amount shown is floored at 0 when earlier use already exceeds the
                // limit.
                return $"{authUser.DisplayName}的授权额度不足，剩余额度{Math.Max(0, limit.Amount - used):0.##}元";
            }
            return string.Empty;
        }

        #endregion

        #region 快照与日志

        private static async Task<long> AddSnapshotAsync(ISqlSugarClient db, ConsumptionData consumption, string content, ConsumptionSnapshotType bizType, long reasonId, string reasonName,
            long authId, string authName, long operatorId, string operatorName, long terminalId)
        {
            // The new snapshot id is returned so that callers can link records to it.
            long id = ConsumptionLogic.GetSnowFlakeId();
            await db.Insertable(new PosConsumptionBizSnapshotInfo
            {
                Id = id,
                ConsumptionId = consumption.Id,
                ConsumptionData = content,
                ConsumptionBusinessDate = consumption.BusinessDate,
                CurrentBusinessDate = DataCache.Instance.CurrentBusinessDate,
                BizType = (int)bizType,
                ReasonId = reasonId,
                ReasonName = reasonName,
                AuthId = authId,
                AuthName = authName,
                CreatedBy = operatorId,
                CreatedName = operatorName,
                CreatedOn = DateTime.Now,
                TerminalId = terminalId
            }).ExecuteCommandAsync();
            return id;
        }

        /// <summary>
        /// 记录订单操作日志（pos_order_operation_log）：操作类型存 LogOperationType 的名称（操作日志页按名称解析、按功能筛选）
        /// </summary>
        internal static async Task AddOperationLogAsync(ISqlSugarClient db, ConsumptionData consumption, LogOperationType operationType, string operationTypeName, string content,
            long operatorId, string operatorName, long authId, string authName)
        {
            // OperationType stores the enum member's name through ToString, so renaming a
            // LogOperationType member changes the stored text.
            await db.Insertable(new PosOrderOperationLogInfo
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                StatusCode = 1,
                OrgId = consumption.OrgId,
                ModuleType = "Order",
                OperationType = operationType.ToString(),
                OperationTypeName = operationTypeName,
                OperationTime = DateTime.Now,
                OperatorId = operatorId,
                OperatorName = operatorName,
                AuthorizerId = authId,
                AuthorizerName = authName,
                BusinessDate = consumption.BusinessDate,
                Content = content,
                ConsumptionId = consumption.Id,
                ConsumptionSerialNumber = consumption.SerialNumber,
                CreatedOn = DateTime.Now
            }).ExecuteCommandAsync();
        }

        /// <summary>
        /// Converts a database row into the ConsumptionData that the log and snapshot helpers take.
        /// </summary>
        private static ConsumptionData Map(PosConsumptionInfo consumption) => ConsumptionDbMapper.Map<ConsumptionData>(consumption);

        #endregion
    }
}
