/*
 * Pre-settles or undoes the pre-settlement of the consumption held in OrderLogic, and queues bill,
 * dish and kitchen tickets through PrintService. Every print method follows the same order:
 * recalculate amounts where the ticket shows totals, build PrintOrderModel objects, add each one
 * with AddTicketPrintTask, then call BatchSaveRecord once at the end. Whole-consumption bills come
 * from CreateConsumptionPrintModel, which merges table names and guest counts for a group order.
 * Dish and kitchen tickets are split per order. OrderPreSettle saves its status changes in one
 * transaction and prints the pre-settle bill only after that transaction succeeds.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：预结，预结单、预览结算单、菜品单与厨打单的打印（经打印服务加入打印任务）
    /// </summary>
    public partial class ConsumptionService
    {
        #region 预结

        /// <summary>
        /// 预结与撤销预结：消费单为预结时撤销（消费单与预结的订单回到已下单），
        /// 否则消费单与订单改为预结（已结账、已取消、已退单的消费单不能预结）并打印预结单；保存并记录操作日志
        /// </summary>
        public async Task OrderPreSettle(OrderPreSettleParam param)
        {
            // The status checks come before any change, so a paid, left, cancelled or back-ordered
            // consumption is never touched.
            var consumption = OrderLogic.Consumption;
            if (consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid || consumption.ConsumptionStatus == DiningOrderStatus.LeftTable)
            {
                throw new MessageException("订单已结账");
            }
            if (consumption.ConsumptionStatus == DiningOrderStatus.Cancel || consumption.ConsumptionStatus == DiningOrderStatus.BackOrdered)
            {
                throw new MessageException("订单已取消");
            }
            // One call toggles the state: PrePay means undo, and any other allowed status means
            // pre-settle.
            bool undo = consumption.ConsumptionStatus == DiningOrderStatus.PrePay;
            // Only pre-settling needs at least one item that is not in the shopping cart; undo is
            // allowed with no items.
            if (!undo && !OrderLogic.OrderItems.Any(t => !t.IsShopCart)) throw new MessageException("订单还没有下单的菜品，不能预结");
            var toStatus = undo ? DiningOrderStatus.Ordered : DiningOrderStatus.PrePay;
            // The new status is set on the in-memory consumption before the transaction, so
            // SaveAsync writes it with the rest of OrderLogic.
            consumption.ConsumptionStatus = toStatus;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param?.OperatorId ?? 0, param?.OperatorName);
                // These locals hold the plain values that the SQL expressions below capture.
                long cid = consumption.Id;
                var status = toStatus;
                var prePay = DiningOrderStatus.PrePay;
                var clearPaid = DiningOrderStatus.ClearPaid;
                // Undo reverts only active orders that are currently PrePay. Pre-settle moves
                // every active order (StatusCode 1) whose status is below ClearPaid, so this
                // relies on the enum's ordering.
                if (undo)
                {
                    await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { OrderStatus = status, ModifiedOn = DateTime.Now })
                        .Where(t => t.ConsumptionId == cid && t.StatusCode == 1 && t.OrderStatus == prePay).ExecuteCommandAsync();
                }
                else
                {
                    await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { OrderStatus = status, ModifiedOn = DateTime.Now })
                        .Where(t => t.ConsumptionId == cid && t.StatusCode == 1 && t.OrderStatus < clearPaid).ExecuteCommandAsync();
                }
                // The pre-settle log shows the receivable with up to two decimals, e.g. 128.50 is
                // written as 128.5.
                await AddOperationLogAsync(db, consumption, undo ? LogOperationType.CanacelPrepay : LogOperationType.Prepay, undo ? "撤销预结" : "预结",
                    undo ? "撤销预结" : $"预结，应收{consumption.TotalActualAmount:0.##}元", param?.OperatorId ?? 0, param?.OperatorName, param?.AuthId ?? 0, param?.AuthName);
            });
            // The failure message starts with the action name, so the user can tell undo from
            // pre-settle.
            if (!result.IsSuccess) throw new MessageException((undo ? "撤销预结" : "预结") + "失败：" + result.ErrorMessage);
            // Printing runs after the transaction has committed, so a print error leaves the new
            // status in place.
            if (!undo) await PrintPreSettleBill();
        }

        #endregion

        #region 账单打印

        /// <summary>
        /// 打印预结单：整个消费单（各订单已下单的菜品）与金额；消费单与各订单的打印预结单次数加 1，记下打印人员与时间
        /// </summary>
        public async Task PrintPreSettleBill()
        {
            // Recalculate first so the amounts on the bill are current.
            OrderLogic.CalcConsumptionAmount();
            var user = ServiceContext.Current?.User;
            var printService = new PrintService();
            // The operator name is the current user's display name, or null when there is no user
            // context.
            await printService.AddTicketPrintTask(CreateConsumptionPrintModel(null, user?.DisplayName), PrintTicketType.PreCheckout);
            await printService.BatchSaveRecord();
            // Without a user, the counters below are recorded with staff id 0 and an empty name.
            long cid = OrderLogic.Consumption.Id, staffId = user?.StaffId ?? 0;
            string staffName = user?.DisplayName ?? string.Empty;
            var now = DateTime.Now;
            // The count is raised in SQL with t.PreBillCount + 1, so it adds to the stored value
            // rather than to the in-memory one.
            await Db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { PreBillCount = t.PreBillCount + 1, LastPreBillStaffId = staffId, LastPreBillStaff = staffName, LastPreBillTime = now })
                .Where(t => t.Id == cid).ExecuteCommandAsync();
            // Every active order of the consumption gets the same increment, staff and time as the
            // consumption itself.
            await Db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { PreBillCount = t.PreBillCount + 1, LastPreBillStaffId = staffId, LastPreBillStaff = staffName, LastPreBillTime = now })
                .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
        }

        /// <summary>
        /// 打印结账单：结账后按开关打印已结账的消费单与金额
        /// </summary>
        private async Task PrintSettleBill(string operatorName)
        {
            // Unlike the other bill prints, this one does not recalculate, so it prints the
            // amounts as they already are.
            var printService = new PrintService();
            await printService.AddTicketPrintTask(CreateConsumptionPrintModel(null, operatorName), PrintTicketType.Checkout);
            await printService.BatchSaveRecord();
        }

        /// <summary>
        /// 打印预览结算单：按结账单打印当前金额，标题注明预览（不结账）
        /// </summary>
        public async Task PrintPreviewBill(PrintPreviewBillParamVModel param)
        {
            OrderLogic.CalcConsumptionAmount();
            // The title is the Checkout description plus a preview suffix. A non-blank
            // param.OperatorName is used first, otherwise the current user's display name.
            var model = CreateConsumptionPrintModel($"{PrintTicketType.Checkout.GetDescription()}(预览)",
                param?.OperatorName.IsNullOrWhiteSpace() == false ? param.OperatorName : ServiceContext.Current?.User?.DisplayName);
            var printService = new PrintService();
            await printService.AddTicketPrintTask(model, PrintTicketType.Checkout);
            await printService.BatchSaveRecord();
        }

        /// <summary>
        /// 补打菜品单：每张订单（联台时每个桌台）各打一张已下单的菜品单
        /// </summary>
        public async Task RepairPrintTableBill()
        {
            // Items are collected only from orders whose Order is set, leaving out cart items and
            // removed items.
            var items = OrderLogic.Orders.Where(t => t.Order != null).SelectMany(t => t.OrderItems).Where(i => !i.IsShopCart && !i.IsRemoved).ToList();
            if (items.Count == 0) throw new MessageException("订单没有已下单的菜品");
            await PrintTableBillAsync(items, true);
        }

        /// <summary>
        /// 打印菜品单：每张订单（联台时每个桌台）各打一张，列出给定菜品中属于该订单的
        /// </summary>
        private async Task PrintTableBillAsync(List<OrderItemData> items, bool isRepair)
        {
            // Only orders holding at least one of the given items get a ticket; membership is
            // tested with items.Contains.
            var orders = OrderLogic.Orders.Where(t => t.Order != null && t.OrderItems.Any(items.Contains)).ToList();
            OrderLogic.CalcConsumptionAmount();
            var printService = new PrintService();
            string operatorName = ServiceContext.Current?.User?.DisplayName;
            foreach (var order in orders)
            {
                var model = new PrintOrderModel
                {
                    OperatorName = operatorName,
                    Logic = OrderLogic,
                    OrderModel = new OrderModel(order.Order, order.OrderFees.Where(t => t.StatusCode == 1).ToList(),
                        order.OrderItems.Where(items.Contains).ToList())
                };
                // Reprints pass isRepair and the "补打" title; first prints pass an empty title.
                await printService.AddTicketPrintTask(model, PrintTicketType.GoodTick, isRepair, isRepair ? "补打" : string.Empty);
            }
            await printService.BatchSaveRecord();
        }

        /// <summary>
        /// 补打厨打单：选中的已下单菜品，printSingle 为 true 时每个菜品各打一张，printTotal 为 true 时所有菜品合打一张（按订单）
        /// </summary>
        /// <param name="keys">菜品键（菜品组标识、条目标识或条目Id）</param>
        /// <param name="printSingle">是否按单品打印</param>
        /// <param name="printTotal">是否打印整单</param>
        public async Task RepairPrintKitBill(List<string> keys, bool printSingle, bool printTotal)
        {
            // Input is checked first: at least one key and at least one print mode, otherwise
            // nothing is queued.
            if (keys == null || keys.Count == 0) throw new MessageException("请选择要补打的菜品");
            if (!printSingle && !printTotal) throw new MessageException("请选择补打方式");
            var items = OrderedItemsByKeys(keys);
            if (items.Count == 0) throw new MessageException("没有可补打的菜品");
            await PrintKitchenItemsAsync(items, printSingle, printTotal, true);
        }

        /// <summary>
        /// 未退的已下单菜品中键（菜品组标识、条目标识或条目Id）在 keys 中的
        /// </summary>
        private List<OrderItemData> OrderedItemsByKeys(List<string> keys)
        {
            // Cart items and returned items (IsReturn not 0) are excluded. An item matches when
            // any of its three keys is in the list, e.g. key "1001" matches the item whose Id is
            // 1001.
            return OrderLogic.OrderItems
                .Where(t => !t.IsShopCart && t.IsReturn == 0)
                .Where(t => keys.Contains(t.GroupUniFlag) || keys.Contains(t.Guid) || keys.Contains(t.Id.ToString()))
                .ToList();
        }

        /// <summary>
        /// 打印厨打单（按订单分组）：printSingle 时每个菜品一张，printTotal 时每张订单的菜品合打一张；ticketType 为小票类型（退菜时为退菜单）
        /// </summary>
        internal async Task PrintKitchenItemsAsync(List<OrderItemData> items, bool printSingle, bool printTotal, bool isRepair, PrintTicketType ticketType = PrintTicketType.KitchenPrint)
        {
            var printService = new PrintService();
            string operatorName = ServiceContext.Current?.User?.DisplayName;
            string repairTitle = isRepair ? "补打" : string.Empty;
            // Items are grouped by OrderId. A group whose order is not found is printed under
            // MainOrder.
            foreach (var group in items.GroupBy(t => t.OrderId))
            {
                var order = OrderLogic.Orders.FirstOrDefault(t => t.Order?.Id == group.Key) ?? OrderLogic.MainOrder;
                // Both modes can run for one group. For example, two orders with 3 and 1 selected
                // items, with both flags set, give 2 total tickets plus 4 single tickets, 6 in
                // all.
                if (printTotal)
                {
                    await printService.AddTicketPrintTask(new PrintOrderModel
                    {
                        TicketName = "厨打总单",
                        OperatorName = operatorName,
                        OrderModel = new OrderModel(order.Order, new List<OrderFeeData>(), group.ToList())
                    }, ticketType, isRepair, repairTitle);
                }
                if (printSingle)
                {
                    foreach (var item in group)
                    {
                        await printService.AddTicketPrintTask(new PrintOrderModel
                        {
                            OperatorName = operatorName,
                            OrderModel = new OrderModel(order.Order, new List<OrderFeeData>(), new List<OrderItemData> { item })
                        }, ticketType, isRepair, repairTitle);
                    }
                }
            }
            // All tickets from every group are saved in one batch after the loop.
            await printService.BatchSaveRecord();
        }

        /// <summary>
        /// 整个消费单的打印模型：主订单的桌台信息，各订单已下单未移除的菜品，有效费用与消费单金额
        /// </summary>
        private PrintOrderModel CreateConsumptionPrintModel(string ticketName, string operatorName)
        {
            // Every whole-consumption bill needs a main order; without one it throws before
            // anything is queued.
            var main = OrderLogic.MainOrder;
            if (main?.Order == null) throw new MessageException("订单不存在!");
            // The header data comes from the mapped main order, and the group-order changes below
            // are made on the mapped object.
            var order = ConsumptionDbMapper.Map<OrderData>(main.Order);
            if (OrderLogic.IsGroupOrder)
            {
                // For a group order the consumption's TableNames is preferred, otherwise the
                // orders' table names are joined with commas, e.g. "A1,A2". The guest count is the
                // sum, e.g. 4 + 3 gives 7.
                order.TableName = OrderLogic.Consumption.TableNames.IsNullOrWhiteSpace() ? string.Join(",", OrderLogic.Orders.Select(t => t.Order.TableName)) : OrderLogic.Consumption.TableNames;
                order.PeopleNum = OrderLogic.Orders.Sum(t => t.Order.PeopleNum);
            }
            return new PrintOrderModel
            {
                TicketName = ticketName,
                OperatorName = operatorName,
                Logic = OrderLogic,
                OrderModel = new OrderModel(order, OrderLogic.OrderFees, OrderLogic.OrderItems.Where(t => !t.IsShopCart).ToList())
            };
        }

        #endregion
    }
}
