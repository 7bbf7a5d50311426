/*
 * Performs order-screen operations on the consumption held in OrderLogic: voiding the whole bill,
 * returning dishes and undoing returns, splitting a line, crossing dishes off, confirming weights
 * and marking dishes to wait for a call. Each public method first checks the consumption status
 * and finds the lines it needs through FindItemsByKeys or OrderLogic.OrderItems. It then changes
 * the lines in memory, recalculates amounts with CalcConsumptionAmount where amounts move, and
 * writes everything inside one UseTranAsync transaction, throwing MessageException when the
 * transaction reports failure. Cart lines are saved only through the shopping-cart save, while
 * ordered lines go through ConsumptionDbMapper.SaveAsync plus column updates on PosOrderDishInfo.
 * MarkReturn and SplitOffItem are shared by voiding, returning and splitting.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：作废、退菜与取消退菜、拆菜、划菜、称重确认、等叫
    /// </summary>
    public partial class ConsumptionService
    {
        #region 作废

        /// <summary>
        /// 作废订单：未结账且没有成功支付的订单，全部已下单菜品标记退菜、清空购物车，
        /// 消费单与订单改为已取消（记录作废原因），记录操作日志
        /// </summary>
        public async Task CancelOrder(CancelOrderParamVModel param)
        {
            if (param == null) throw new MessageException("参数错误");
            var consumption = OrderLogic.Consumption;
            // The checks run in a fixed order: already voided, then settled or left the table,
            // then back-ordered, then any real payment, so the user gets the most specific
            // message.
            if (consumption.ConsumptionStatus == DiningOrderStatus.Cancel) throw new MessageException("订单已作废");
            if (consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid || consumption.ConsumptionStatus == DiningOrderStatus.LeftTable)
            {
                throw new MessageException("订单已结账，不能作废，请使用退单");
            }
            if (consumption.ConsumptionStatus == DiningOrderStatus.BackOrdered) throw new MessageException("订单已退单");
            // A pay entry blocks voiding only when its Pay is present, succeeded and has a paid
            // amount above zero; failed or zero-amount entries do not block it.
            if (OrderLogic.Pays.Any(t => t.Pay != null && t.Pay.IsSuccessPay && t.Pay.PaidAmount > 0))
            {
                throw new MessageException("订单存在支付，请先撤销支付再作废");
            }

            var now = DateTime.Now;
            foreach (var order in OrderLogic.Orders)
            {
                // Cart lines are dropped from every order first, so they are neither marked
                // returned nor saved as dishes; their cart table rows are deleted later inside the
                // transaction.
                order.OrderItems.RemoveAll(t => t.IsShopCart);
            }
            var returnedIds = new List<long>();
            // Only lines not yet returned are marked, so earlier returns keep their own return
            // records; MarkReturn recurses into sub-items, so returnedIds holds every nested line
            // id.
            foreach (var item in OrderLogic.OrderItems.Where(t => t.IsReturn == 0))
            {
                MarkReturn(item, returnedIds);
            }
            consumption.ConsumptionStatus = DiningOrderStatus.Cancel;
            // 作废的账单时间为作废时间
            consumption.BillDate = now;
            var db = Db;
            // The mapper save, the return records, the consumption and order status columns, the
            // cart deletion and the log all share one transaction and commit or fail together.
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param.OperatorId, param.OperatorName);
                await SaveReturnInfoAsync(db, returnedIds, OrderDishReturnType.Normal, param.ReasonId, param.ReasonName, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName, now);
                long cid = consumption.Id;
                await db.Updateable<PosConsumptionInfo>()
                    .SetColumns(t => new PosConsumptionInfo { ConsumptionStatus = (int)DiningOrderStatus.Cancel, CancelReason = param.ReasonName, CancelReasonId = param.ReasonId, CancelTime = now, ModifiedOn = now })
                    .Where(t => t.Id == cid).ExecuteCommandAsync();
                // Only orders with StatusCode 1 are set to cancelled, given the void time as their
                // bill date and marked as cleared from the table.
                await db.Updateable<PosOrderInfo>()
                    .SetColumns(t => new PosOrderInfo { OrderStatus = DiningOrderStatus.Cancel, BillDate = now, IsClearTable = 1, CancelReason = param.ReasonName, CancelReasonId = param.ReasonId, CancelTime = now, ModifiedOn = now })
                    .Where(t => t.ConsumptionId == cid && t.StatusCode == 1).ExecuteCommandAsync();
                await db.Deleteable<PosShopCartInfo>().Where(t => t.ConsumptionId == cid).ExecuteCommandAsync();
                await AddOperationLogAsync(db, consumption, LogOperationType.CancelOrder, "作废", $"作废订单，原因：{param.ReasonName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("作废失败：" + result.ErrorMessage);
            // The in-memory cart is dropped and the upload notice sent only after a successful
            // commit.
            ShopCart = null;
            NotifyUpload(OrderLogic.Consumption.Id);
        }

        #endregion

        #region 退菜

        /// <summary>
        /// 未结账订单退菜：按条目退指定数量（退完整条标记退菜，否则拆出退菜条目）；购物车菜品直接移出购物车。
        /// 已下单菜品记录退菜类型、原因、操作人与授权人，重算并保存消费单，记录操作日志；打印后厨单时每个退菜各打一张退菜单
        /// </summary>
        public async Task ReturnOrderItem(ReturnOrderItemParamVModel param)
        {
            if (param?.ItemIdNumMaps == null || param.ItemIdNumMaps.Count == 0) throw new MessageException("请选择要退的菜品");
            var status = OrderLogic.Consumption.ConsumptionStatus;
            if (status == DiningOrderStatus.ClearPaid || status == DiningOrderStatus.LeftTable || status == DiningOrderStatus.Cancel || status == DiningOrderStatus.BackOrdered)
            {
                throw new MessageException("订单已结束，不能退菜");
            }
            // When no operator is passed, the logged-in staff member is used; with no current user
            // the id falls back to 0 and the name to null.
            if (param.OperatorId <= 0)
            {
                param.OperatorId = ServiceContext.Current?.User?.StaffId ?? 0;
                param.OperatorName = ServiceContext.Current?.User?.DisplayName;
            }
            var returnedIds = new List<long>();
            var returnedItems = new List<OrderItemData>();
            var names = new List<string>();
            bool cartChanged = false;
            // Each entry maps a line id to the quantity to return; entries are checked one at a
            // time as the loop reaches them.
            foreach (var (itemId, num) in param.ItemIdNumMaps)
            {
                var item = OrderLogic.OrderItems.FirstOrDefault(t => t.Id == itemId);
                if (item == null) throw new MessageException("退菜的菜品不存在");
                if (item.IsReturn == 1) throw new MessageException($"{item.ItemName}已退菜");
                // The quantity must be above 0 and at most the line's ItemNum, so a line of 3
                // accepts 0.5, 1 or 3 but rejects 0 and 4.
                if (num <= 0 || num > item.ItemNum) throw new MessageException($"{item.ItemName}的退菜数量不正确");
                names.Add($"{item.ItemName}×{num:0.##}");
                // Cart lines get no return record: returning the whole quantity removes the line,
                // and a part quantity only lowers ItemNum.
                if (item.IsShopCart)
                {
                    cartChanged = true;
                    if (num == item.ItemNum) RemoveFromOrder(item);
                    else item.ItemNum -= num;
                    continue;
                }
                // Returning the whole quantity marks the line itself; otherwise a new line with
                // the returned quantity is split off and marked. For example, returning 1 of 3
                // leaves the original at 2 and adds a returned line of 1.
                var target = num == item.ItemNum ? item : SplitOffItem(item, num);
                MarkReturn(target, returnedIds);
                returnedItems.Add(target);
            }
            // Amounts are recalculated before any save, so both the cart save and the consumption
            // save carry the new totals.
            OrderLogic.CalcConsumptionAmount();
            if (cartChanged) await SaveShopCartAsync();
            // When only cart lines were touched, nothing more is written, nothing is logged and no
            // kitchen ticket is printed.
            if (returnedIds.Count == 0) return;
            var now = DateTime.Now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic, param.OperatorId, param.OperatorName);
                await SaveReturnInfoAsync(db, returnedIds, param.ReturnType, param.ReasonId, param.ReasonName, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName, now);
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.ReturnDishes, "退菜", $"退菜：{string.Join("、", names)}，原因：{param.ReasonName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
            });
            if (!result.IsSuccess) throw new MessageException("退菜失败：" + result.ErrorMessage);
            // Kitchen return tickets are printed only after the commit and use the returned lines,
            // which are the split-off copies for part returns.
            if (param.PrintKitBill) await PrintKitchenItemsAsync(returnedItems, true, false, false, PrintTicketType.DishBack1);
        }

        /// <summary>
        /// 取消退菜：按菜品键找已退的菜品，恢复为未退（含子菜、做法、加料），清除退菜记录，重算并保存
        /// </summary>
        public async Task CancelReturnOrderItem(List<string> keys)
        {
            // Only ordered lines that are already returned qualify; cart lines and unreturned
            // lines found by the keys are ignored.
            var items = FindItemsByKeys(keys).Where(t => !t.IsShopCart && t.IsReturn == 1).ToList();
            if (items.Count == 0) throw new MessageException("没有可取消退菜的菜品");
            var status = OrderLogic.Consumption.ConsumptionStatus;
            if (status == DiningOrderStatus.ClearPaid || status == DiningOrderStatus.LeftTable || status == DiningOrderStatus.Cancel || status == DiningOrderStatus.BackOrdered)
            {
                throw new MessageException("订单已结束，不能取消退菜");
            }
            var ids = new List<long>();
            // Restore mirrors MarkReturn: it clears the flag on the line and, recursively, its
            // sub-items and collects every id, so the database reset covers the whole tree.
            void Restore(OrderItemData item)
            {
                item.IsReturn = 0;
                ids.Add(item.Id);
                foreach (var sub in item.AllSubItems()) Restore(sub);
            }
            items.ForEach(Restore);
            OrderLogic.CalcConsumptionAmount();
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic);
                // The return columns go back to zero or null; ReturnTime is not in this set and
                // keeps its stored value.
                await db.Updateable<PosOrderDishInfo>()
                    .SetColumns(t => new PosOrderDishInfo { IsReturn = 0, ReturnType = 0, ReturnReasonId = 0, ReturnReason = null, ReturnStaffId = 0, ReturnStaffName = null, ReturnAuthId = 0, ReturnAuthName = null })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
                // The log entry records no operator or authoriser (ids 0, names null).
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.CancelReturnDishes, "取消退菜", "取消退菜：" + string.Join("、", items.Select(t => t.ItemName)), 0, null, 0, null);
            });
            if (!result.IsSuccess) throw new MessageException("取消退菜失败：" + result.ErrorMessage);
        }

        /// <summary>
        /// Marks the line and, recursively, every sub-item as returned and appends each id, so
        /// callers can pass the list to SaveReturnInfoAsync.
        /// </summary>
        private static void MarkReturn(OrderItemData item, List<long> ids)
        {
            item.IsReturn = 1;
            ids.Add(item.Id);
            foreach (var sub in item.AllSubItems()) MarkReturn(sub, ids);
        }

        /// <summary>
        /// 菜品的退菜记录（退菜类型、时间、原因、退菜人、授权人）
        /// </summary>
        private static async Task SaveReturnInfoAsync(SqlSugar.ISqlSugarClient db, List<long> ids, OrderDishReturnType returnType, long reasonId, string reasonName,
            long operatorId, string operatorName, long authId, string authName, DateTime now)
        {
            // An empty id list writes nothing, for example when a void finds no unreturned lines.
            if (ids.Count == 0) return;
            // The enum is converted to an int before the update expression, so the query sets a
            // plain value.
            int type = (int)returnType;
            await db.Updateable<PosOrderDishInfo>()
                .SetColumns(t => new PosOrderDishInfo
                {
                    IsReturn = 1,
                    ReturnType = type,
                    ReturnTime = now,
                    ReturnReasonId = reasonId,
                    ReturnReason = reasonName,
                    ReturnStaffId = operatorId,
                    ReturnStaffName = operatorName,
                    ReturnAuthId = authId,
                    ReturnAuthName = authName,
                    ModifiedOn = now
                })
                .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
        }

        #endregion

        #region 拆菜

        /// <summary>
        /// 拆菜：从菜品（按菜品组标识、条目标识或条目Id）拆出指定数量成为单独的一行，数量须小于原数量；
        /// 购物车菜品保存购物车，已下单菜品保存消费单
        /// </summary>
        public async Task SplitOrderItem(string key, int splitNum)
        {
            var item = FindItemsByKeys(new List<string> { key }).FirstOrDefault(t => t.IsReturn == 0);
            if (item == null) throw new MessageException("请选择要拆分的菜品");
            // The split quantity must be below the current quantity so both lines keep something;
            // with ItemNum 5, splitting 2 gives lines of 3 and 2, and splitting 5 is rejected.
            if (splitNum <= 0 || splitNum >= item.ItemNum) throw new MessageException($"{item.ItemName}的拆分数量必须大于0且小于{item.ItemNum:0.##}");
            SplitOffItem(item, splitNum);
            OrderLogic.CalcConsumptionAmount();
            // The flag from the original line decides whether only the cart is saved or the
            // consumption is saved.
            await SaveChangesAsync(item.IsShopCart);
        }

        /// <summary>
        /// 从条目拆出指定数量：复制一条（新的条目Id与标识），数量为拆出数量，插在原条目之后；原条目减去该数量。返回拆出的条目
        /// </summary>
        private OrderItemData SplitOffItem(OrderItemData item, decimal num)
        {
            // A JSON round trip gives a deep copy, so the copy's sub-items are separate objects
            // from the original's.
            var copy = JsonConvert.DeserializeObject<OrderItemData>(JsonConvert.SerializeObject(item));
            string oldGroup = item.GroupUniFlag;
            // ResetIds gives the copy and its sub-items new ids and flags; the parent link is put
            // back afterwards so the copy stays under the same parent line.
            ResetIds(copy, 0);
            copy.ParentItemId = item.ParentItemId;
            copy.GroupUniFlag = copy.Guid;
            // The copy becomes its own group, and sub-items that shared the old group follow it,
            // so the two lines are no longer edited together.
            foreach (var sub in copy.AllSubItems().Where(t => t.GroupUniFlag == oldGroup)) sub.GroupUniFlag = copy.Guid;
            copy.ItemNum = num;
            copy.Quantity = num;
            // Quantity is kept equal to ItemNum on both lines.
            item.ItemNum -= num;
            item.Quantity = item.ItemNum;
            // First throws when the line is in no order; the copy is placed directly after the
            // original in that order's list.
            var order = OrderLogic.Orders.First(t => t.OrderItems.Contains(item));
            order.OrderItems.Insert(order.OrderItems.IndexOf(item) + 1, copy);
            return copy;
        }

        /// <summary>
        /// Removes the line from the first order that contains it and stops there.
        /// </summary>
        private void RemoveFromOrder(OrderItemData item)
        {
            foreach (var order in OrderLogic.Orders)
            {
                if (order.OrderItems.Remove(item)) return;
            }
        }

        #endregion

        #region 划菜

        /// <summary>
        /// 划菜：已下单、未退的菜品记为已划（划菜人、时间），已全部划过时提示
        /// </summary>
        public async Task CrossItems(CrossItemParamVModel param)
        {
            // Only ordered lines that are not returned can be crossed off.
            var items = FindItemsByKeys(param?.ItemUniKeys).Where(t => !t.IsShopCart && t.IsReturn == 0).ToList();
            if (items.Count == 0) throw new MessageException("没有可划的菜品");
            // The two messages tell apart "no dish can be crossed" and "every chosen dish is
            // already crossed".
            items = items.Where(t => t.IsCrossed != 1).ToList();
            if (items.Count == 0) throw new MessageException("菜品已划菜");
            // Sub-items are crossed with their parent line.
            var ids = items.SelectMany(t => new[] { t }.Concat(t.AllSubItems())).Select(t => t.Id).ToList();
            var now = DateTime.Now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosOrderDishInfo>()
                    .SetColumns(t => new PosOrderDishInfo { IsCrossed = 1, CrossStatus = 1, CrossedStaffId = param.OperatorId, CrossedStaffName = param.OperatorName, CrossedTime = now, ModifiedOn = now })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
            });
            if (!result.IsSuccess) throw new MessageException("划菜失败：" + result.ErrorMessage);
            // The in-memory flag is set only after the commit succeeds; amounts are not touched,
            // so nothing is recalculated.
            foreach (var item in items.SelectMany(t => new[] { t }.Concat(t.AllSubItems()))) item.IsCrossed = 1;
        }

        #endregion

        #region 称重

        /// <summary>
        /// 确认菜品重量（按菜品组标识、条目标识或条目Id）：数量改为称得的重量、记录点菜单位数量，称重状态改为已确认，重算并保存
        /// </summary>
        public async Task ConfirmItemWeight(string key, decimal itemNum, decimal orderUnitNum, bool printWeightBill)
        {
            var item = FindItemsByKeys(new List<string> { key }).FirstOrDefault(t => t.IsReturn == 0);
            await ConfirmItemWeightAsync(item, itemNum, orderUnitNum);
        }

        /// <summary>
        /// 确认菜品重量（按条目Id，没有时按菜品Id找待称重的菜品）
        /// </summary>
        public async Task ConfirmItemWeight(long itemId, decimal itemNum, decimal orderUnitNum, bool printWeightBill)
        {
            // An exact line id wins; otherwise the first unreturned line of that dish id still
            // waiting for weight confirmation is used.
            var items = OrderLogic.OrderItems.Where(t => t.IsReturn == 0).ToList();
            var item = items.FirstOrDefault(t => t.Id == itemId)
                ?? items.FirstOrDefault(t => t.ItemId == itemId && t.ConfirmWeightStatus == OrderDishConfirmWeightType.WaitConfirm);
            await ConfirmItemWeightAsync(item, itemNum, orderUnitNum);
        }

        private async Task ConfirmItemWeightAsync(OrderItemData item, decimal itemNum, decimal orderUnitNum)
        {
            if (item == null) throw new MessageException("菜品不存在");
            if (itemNum <= 0) throw new MessageException("请输入菜品重量");
            // The old quantity is kept for the log, which reads like "0.5→0.62".
            decimal before = item.ItemNum;
            item.ItemNum = itemNum;
            item.Quantity = itemNum;
            item.Weight = itemNum;
            // The order-unit quantity is overwritten only when a positive value is given.
            if (orderUnitNum > 0) item.OrderUnitNum = orderUnitNum;
            item.ConfirmWeightStatus = OrderDishConfirmWeightType.Confirmed;
            OrderLogic.CalcConsumptionAmount();
            // The cart is saved in every case; a cart line stops here, while an ordered line goes
            // on to the consumption save and log.
            await SaveShopCartAsync();
            if (item.IsShopCart) return;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await ConsumptionDbMapper.SaveAsync(db, OrderLogic);
                await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.DishWeight, "称重确认", $"{item.ItemName}：{before:0.###}→{itemNum:0.###}", 0, null, 0, null);
            });
            if (!result.IsSuccess) throw new MessageException("确认重量失败：" + result.ErrorMessage);
        }

        #endregion

        #region 等叫

        /// <summary>
        /// 等叫状态（菜品 is_call_up）：0 正常 1 等叫 2 已起菜
        /// </summary>
        private const int CallUpStatusWait = 1;

        /// <summary>
        /// 设置或取消等叫（按菜品组标识、条目标识或条目Id；isCancel 为 true 时取消等叫）。
        /// 购物车菜品保存购物车；已下单菜品写入菜品，并更新订单的等叫状态
        /// </summary>
        public async Task SetItemWaitCall(List<string> keys, bool isCancel)
        {
            var items = FindItemsByKeys(keys).Where(t => t.IsReturn == 0).ToList();
            if (items.Count == 0) throw new MessageException("没有可等叫的菜品");
            int status = isCancel ? 0 : CallUpStatusWait;
            // Lines already served (IsCallUp 2) cannot be set to wait; this is checked only when
            // setting, and only for ordered lines.
            if (!isCancel && items.Any(t => !t.IsShopCart && t.IsCallUp == 2)) throw new MessageException("已起菜的菜品不能等叫");
            // Sub-items take the same call status as their parent line.
            var all = items.SelectMany(t => new[] { t }.Concat(t.AllSubItems())).ToList();
            foreach (var item in all) item.IsCallUp = status;
            if (items.Any(t => t.IsShopCart)) await SaveShopCartAsync();
            var ids = all.Where(t => !t.IsShopCart).Select(t => t.Id).ToList();
            if (ids.Count == 0) return;
            var now = DateTime.Now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { IsCallUp = status, ModifiedOn = now })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
                // Each order's DishWaitCallStatus is recomputed from all of its ordered,
                // unreturned lines, so it stays 1 while any line still waits; cancelling one of
                // two waiting lines leaves it at 1.
                foreach (var order in OrderLogic.Orders)
                {
                    long orderId = order.Order.Id;
                    int waitStatus = order.OrderItems.Any(t => !t.IsShopCart && t.IsReturn == 0 && t.IsCallUp == CallUpStatusWait) ? 1 : 0;
                    await db.Updateable<PosOrderInfo>().SetColumns(t => t.DishWaitCallStatus == waitStatus).Where(t => t.Id == orderId).ExecuteCommandAsync();
                }
            });
            if (!result.IsSuccess) throw new MessageException((isCancel ? "取消等叫" : "等叫") + "失败：" + result.ErrorMessage);
        }

        #endregion
    }
}
