/*
 * Covers free orders, snack brand numbers and tables, restoring a snack order to this device, and
 * spreading cart dishes across joined tables. A free order places pending cart items, can refund
 * offline pays, replaces any earlier manual free promo with one for the outstanding amount, and
 * checks out. Brand and table changes share SaveSnackBrandAsync, which writes order and
 * consumption rows (plus dish rows when the table changes) in one transaction and updates memory
 * only on success. The table-range setup builds per-order copies in the cart whose group flag
 * carries "#orderId". PlaceShopCartItemsByTable, called when placing orders, moves each cart item
 * into the order of its table.
 */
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
    /// 消费单服务：免单、快餐取号与桌台、快餐单恢复到本机、联台下单的桌台范围
    /// </summary>
    public partial class ConsumptionService
    {
        #region 免单

        /// <summary>
        /// 正餐免单：先下单购物车菜品；免单金额为待付金额（RefundChangeMoney 时先退还线下支付，免单金额为应付金额），
        /// 记为手动免单优惠（授权人、原因），然后结账
        /// </summary>
        public async Task StandartFreeOrder(FreeOrderParamVModel param)
        {
            if (param == null) throw new MessageException("参数错误");
            // The consumption is captured only after this call, so every check below reads
            // OrderLogic as it stands afterwards.
            if (param.OrderId > 0 && param.OrderId != OrderLogic.Consumption.Id) await GetConsumptionAsync(param.OrderId);
            var consumption = OrderLogic.Consumption;
            if (consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid || consumption.ConsumptionStatus == DiningOrderStatus.LeftTable) throw new MessageException("订单已结账");
            if (consumption.ConsumptionStatus == DiningOrderStatus.Cancel || consumption.ConsumptionStatus == DiningOrderStatus.BackOrdered) throw new MessageException("订单已结束，不能免单");
            // Pending cart dishes are placed before the amount is computed, so they are part of
            // what gets freed.
            if (OrderLogic.GetShopCartItems().Count > 0)
            {
                await WriteOrder(param.OperatorId, param.OperatorName);
            }
            var now = DateTime.Now;
            var db = Db;
            if (param.RefundChangeMoney)
            {
                // Only successful pays with a positive paid amount count. Any pay from online or
                // with a third-party trade number blocks the whole free order before anything is
                // refunded.
                var pays = OrderLogic.Pays.Where(t => t.Pay != null && t.Pay.IsSuccessPay && t.Pay.PaidAmount > 0).Select(t => t.Pay).ToList();
                if (pays.Any(t => t.IsFromOnline == 1 || !t.ThirdTradeNo.IsNullOrWhiteSpace())) throw new MessageException("订单存在线上支付，请先撤销线上支付再免单");
                if (pays.Count > 0)
                {
                    // All offline pays are refunded for their full paid amount in one transaction.
                    // A failure aborts the free order before the promo is added.
                    var refundResult = await db.UseTranAsync(async () =>
                    {
                        foreach (var pay in pays)
                        {
                            await RefundPayAsync(db, pay, pay.PaidAmount, consumption.BusinessDate, now, param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
                        }
                    });
                    if (!refundResult.IsSuccess) throw new MessageException("免单退款失败：" + refundResult.ErrorMessage);
                }
            }
            // An earlier manual free promo is removed and amounts recalculated, so the amount is
            // the obligation without it and repeated calls never stack two free promos.
            OrderLogic.ConsumptionPromos.RemoveAll(t => t.PromoCode == PromotionCode.ManualFreeOrderAmountPromo);
            OrderLogic.CalcConsumptionAmount();
            decimal amount = OrderLogic.TotalObligationAmount;
            // Zero or negative outstanding amounts are refused rather than recorded as a zero
            // promo.
            if (amount <= 0) throw new MessageException("订单没有待付金额，不需要免单");
            var promo = new ConsumptionPromoData
            {
                PromoCode = PromotionCode.ManualFreeOrderAmountPromo,
                PromoType = OrderPromoType.Manual,
                TotalPromoAmount = amount,
                ActivityName = ConsumptionLogic.GetPromoName(PromotionCode.ManualFreeOrderAmountPromo),
                AuthId = param.AuthId,
                AuthName = param.AuthName,
                AuthStaffId = param.AuthId,
                Quantity = 1,
                ReasonId = param.ReasonId,
                Reason = param.ReasonName
            };
            OrderLogic.ConsumptionPromos.Add(promo);
            // Amounts are recalculated with the new promo before CheckOutAsync runs.
            OrderLogic.CalcConsumptionAmount();
            await CheckOutAsync(new CheckoutParamVModel
            {
                OperatorId = param.OperatorId,
                OperatorName = param.OperatorName,
                AuthId = param.AuthId,
                AuthName = param.AuthName,
                PrintSettleBill = param.PrintSettleBill
            });
            // The log is written only after checkout returns, with the freed amount and the
            // reason.
            await AddOperationLogAsync(db, consumption, LogOperationType.FreeOrder, "免单", $"免单{amount:0.##}元，原因：{param.ReasonName}", param.OperatorId, param.OperatorName, param.AuthId, param.AuthName);
        }

        #endregion

        #region 快餐取号与桌台

        /// <summary>
        /// 快餐选择取号桌台：主订单与消费单的桌台改为该桌台，号码牌类型为桌台（号码牌为桌台名称）；
        /// 桌台为 null 时取消桌台与号码牌
        /// </summary>
        public async Task ChangeSnackTable(BiDiningTableInfo table)
        {
            var order = OrderLogic.MainOrder?.Order ?? throw new MessageException("订单不存在");
            // A null table gives table id 0, null names and brand type Remove. Otherwise the brand
            // number becomes the table name, and the table always changes.
            long tableId = table?.DiningTableId ?? 0;
            string tableName = table?.TableName;
            string floorName = table == null ? null : DataCache.Instance.GetFloorById(table.FloorId)?.FloorName;
            var brandNoType = table == null ? SnackBrandNoType.Remove : SnackBrandNoType.DiningTable;
            await SaveSnackBrandAsync(order, tableId, tableName, table?.FloorId ?? 0, floorName, tableName, brandNoType, true);
        }

        /// <summary>
        /// 快餐设置或取消取餐号码牌：Remove 时清除号码牌；普通号码牌不能与当天其他未结束的快餐单重复
        /// </summary>
        public async Task ChangeSnackTakeNo(string brandNo, SnackBrandNoType brandNoType)
        {
            var order = OrderLogic.MainOrder?.Order ?? throw new MessageException("订单不存在");
            // A blank number is treated as Remove, whatever type was passed.
            if (brandNoType == SnackBrandNoType.Remove || brandNo.IsNullOrWhiteSpace())
            {
                brandNo = null;
                brandNoType = SnackBrandNoType.Remove;
            }
            else if (brandNoType == SnackBrandNoType.Normal)
            {
                long cid = OrderLogic.Consumption.Id;
                var businessDate = OrderLogic.Consumption.BusinessDate.Date;
                var finished = new List<DiningOrderStatus> { DiningOrderStatus.ClearPaid, DiningOrderStatus.LeftTable, DiningOrderStatus.Cancel, DiningOrderStatus.BackOrdered };
                // Uniqueness is checked only for Normal numbers, and only against live, unfinished
                // orders of other consumptions on the same business date.
                bool used = await Db.Queryable<PosOrderInfo>()
                    .Where(t => t.BrandNo == brandNo && t.ConsumptionId != cid && t.StatusCode == 1 && t.BusinessDate == businessDate && !finished.Contains(t.OrderStatus))
                    .AnyAsync();
                if (used) throw new MessageException($"号码牌[{brandNo}]已被其他订单使用");
            }
            // keepTable is false only when removing a brand that came from a table. The table is
            // then cleared along with it. Example: a table brand "A3" removed clears the table. A
            // Normal brand removed keeps the table and changes only brand columns.
            bool keepTable = brandNoType != SnackBrandNoType.Remove || order.BrandNoType != SnackBrandNoType.DiningTable;
            await SaveSnackBrandAsync(order, keepTable ? order.TableId : 0, keepTable ? order.TableName : null, keepTable ? order.FloorId : 0, keepTable ? order.FloorName : null,
                brandNo, brandNoType, !keepTable);
        }

        private async Task SaveSnackBrandAsync(OrderData order, long tableId, string tableName, long floorId, string floorName, string brandNo, SnackBrandNoType brandNoType, bool changeTable)
        {
            long cid = OrderLogic.Consumption.Id;
            long orderId = order.Id;
            int type = (int)brandNoType;
            // Table id and names are written as empty strings when there is no table. The
            // in-memory order below gets the raw tableName, which may be null.
            string tableIds = tableId > 0 ? tableId.ToString() : string.Empty;
            string tableNames = tableName ?? string.Empty;
            var now = DateTime.Now;
            var db = Db;
            var result = await db.UseTranAsync(async () =>
            {
                if (changeTable)
                {
                    await db.Updateable<PosOrderInfo>()
                        .SetColumns(t => new PosOrderInfo { TableId = tableId, TableName = tableNames, DisplayTableName = tableNames, FloorId = floorId, FloorName = floorName, BrandNo = brandNo, BrandNoType = type, ModifiedOn = now })
                        .Where(t => t.Id == orderId).ExecuteCommandAsync();
                    await db.Updateable<PosConsumptionInfo>()
                        .SetColumns(t => new PosConsumptionInfo { TableIds = tableIds, TableNames = tableNames, BrandNo = brandNo, BrandNoType = type, ModifiedOn = now })
                        .Where(t => t.Id == cid).ExecuteCommandAsync();
                    // The order's dish rows take the new table too, so they stay consistent with
                    // the order row.
                    await db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { TableId = tableId, TableName = tableNames })
                        .Where(t => t.OrderId == orderId).ExecuteCommandAsync();
                }
                else
                {
                    await db.Updateable<PosOrderInfo>().SetColumns(t => new PosOrderInfo { BrandNo = brandNo, BrandNoType = type, ModifiedOn = now })
                        .Where(t => t.Id == orderId).ExecuteCommandAsync();
                    await db.Updateable<PosConsumptionInfo>().SetColumns(t => new PosConsumptionInfo { BrandNo = brandNo, BrandNoType = type, ModifiedOn = now })
                        .Where(t => t.Id == cid).ExecuteCommandAsync();
                }
            });
            if (!result.IsSuccess) throw new MessageException("修改号码牌失败：" + result.ErrorMessage);
            // Memory is updated only after the transaction succeeded.
            order.BrandNo = brandNo;
            order.BrandNoType = brandNoType;
            if (changeTable)
            {
                order.TableId = tableId;
                order.TableName = tableName;
                order.DisplayTableName = tableName;
                order.FloorId = floorId;
                order.FloorName = floorName;
                OrderLogic.Consumption.TableIds = tableIds;
                OrderLogic.Consumption.TableNames = tableNames;
            }
        }

        #endregion

        #region 快餐单恢复到本机

        /// <summary>
        /// 把快餐单恢复到本设备的购物车：本设备当前的空快餐单（没有菜品、支付）取消并删除其购物车，
        /// 目标快餐单的购物车锁定到本设备（清除其挂单），本服务改为目标快餐单（含购物车）
        /// </summary>
        public async Task RestoreSnackOrder(long consumptionId, string deviceSn, long terminalId)
        {
            var db = Db;
            var target = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (target == null || target.StatusCode != 1) throw new MessageException("消费单不存在");
            if (target.ConsumptionStatus == (int)DiningOrderStatus.ClearPaid || target.ConsumptionStatus == (int)DiningOrderStatus.LeftTable
                || target.ConsumptionStatus == (int)DiningOrderStatus.Cancel || target.ConsumptionStatus == (int)DiningOrderStatus.BackOrdered)
            {
                throw new MessageException("订单已结束，不能恢复");
            }
            long currentId = OrderLogic?.Consumption?.Id ?? 0;
            // The device's current consumption, if different, must have no dishes and no pays
            // before it is abandoned.
            if (currentId > 0 && currentId != consumptionId)
            {
                if (OrderLogic.OrderItems.Count > 0) throw new MessageException("当前设备订单已存在商品，无法操作");
                if (OrderLogic.ExistsPay) throw new MessageException("当前设备订单已存在支付信息，无法操作");
                var now = DateTime.Now;
                var result = await db.UseTranAsync(async () =>
                {
                    // Its carts are deleted. The consumption and its orders are cancelled only
                    // while below SnackOrdered, so an already placed snack order is left as it is.
                    await db.Deleteable<PosShopCartInfo>().Where(t => t.ConsumptionId == currentId).ExecuteCommandAsync();
                    await db.Updateable<PosConsumptionInfo>()
                        .SetColumns(t => new PosConsumptionInfo { ConsumptionStatus = (int)DiningOrderStatus.Cancel, StatusCode = 0, CancelTime = now, ModifiedOn = now })
                        .Where(t => t.Id == currentId && t.ConsumptionStatus < (int)DiningOrderStatus.SnackOrdered).ExecuteCommandAsync();
                    await db.Updateable<PosOrderInfo>()
                        .SetColumns(t => new PosOrderInfo { OrderStatus = DiningOrderStatus.Cancel, StatusCode = 0, ModifiedOn = now })
                        .Where(t => t.ConsumptionId == currentId && t.OrderStatus < DiningOrderStatus.SnackOrdered).ExecuteCommandAsync();
                });
                if (!result.IsSuccess) throw new MessageException("恢复订单失败：" + result.ErrorMessage);
            }
            // Other empty, non-hung carts of this device and terminal are removed. The "[]"
            // content matches the empty cart row created after snack ordering.
            await db.Deleteable<PosShopCartInfo>()
                .Where(t => t.DeviceSn == deviceSn && t.TerminalId == terminalId && t.ConsumptionId != consumptionId && t.IsHang == 0 && t.Content == "[]")
                .ExecuteCommandAsync();
            await RestoreOrderToShopCart(consumptionId, deviceSn, terminalId);
            OrderLogic = await CreateConsumptionLogicByConsumptionId(consumptionId);
            // ShopCart is cleared before LoadShopCartAsync so the previous consumption's cart
            // object isn't kept.
            ShopCart = null;
            await LoadShopCartAsync();
        }

        #endregion

        #region 联台下单桌台范围

        /// <summary>
        /// 联台下单的桌台范围：购物车菜品下到选中的每个订单（桌台）——第一个订单用原菜品，
        /// 其余订单各复制一份（菜品组标识为 原标识#订单Id，条目的桌台为该订单的桌台）；
        /// 再次设置时按原菜品重新分配。保存购物车，下单时按条目的桌台放入对应订单
        /// </summary>
        public async Task SetGroupSaveOrderDishRange(List<long> orderIds)
        {
            if (orderIds == null || orderIds.Count == 0) throw new MessageException("请选择下单桌台");
            // Duplicates are dropped while order is kept, and the first chosen order receives the
            // original dishes.
            var orders = orderIds.Distinct().Select(id => OrderLogic.Orders.FirstOrDefault(t => t.Order.Id == id)).ToList();
            if (orders.Any(t => t == null)) throw new MessageException("选择的桌台不属于当前订单");
            var cartItems = OrderLogic.GetShopCartItems();
            if (cartItems.Count == 0) throw new MessageException("购物车中没有菜品");
            // 去掉上次分配的复制菜品，只保留原菜品
            foreach (var copy in cartItems.Where(t => (t.GroupUniFlag ?? string.Empty).Contains(GroupRangeSeparator)))
            {
                RemoveFromOrder(copy);
            }
            // The cart is re-read after the removals, so only originals serve as templates.
            var templates = OrderLogic.GetShopCartItems();
            var first = orders[0];
            foreach (var item in templates)
            {
                SetItemOrder(item, first.Order);
                var from = OrderLogic.Orders.First(t => t.OrderItems.Contains(item));
                if (from != first)
                {
                    from.OrderItems.Remove(item);
                    first.OrderItems.Add(item);
                }
            }
            foreach (var order in orders.Skip(1))
            {
                foreach (var item in templates)
                {
                    var copy = JsonConvert.DeserializeObject<OrderItemData>(JsonConvert.SerializeObject(item));
                    // Example: original flag "g1" with orders [5, 7, 9] gives originals in 5, and
                    // copies in 7 flagged "g1#7" and in 9 flagged "g1#9".
                    string group = item.GroupUniFlag + GroupRangeSeparator + order.Order.Id;
                    ResetIds(copy, 0);
                    copy.ParentItemId = 0;
                    // Only the copy and the sub-items that shared the template's group get the new
                    // flag.
                    foreach (var sub in new[] { copy }.Concat(copy.AllSubItems()).Where(t => t.GroupUniFlag == item.GroupUniFlag)) sub.GroupUniFlag = group;
                    SetItemOrder(copy, order.Order);
                    order.OrderItems.Add(copy);
                }
            }
            // Nothing is placed yet. Amounts are recalculated and the cart is saved, and ordering
            // later relies on each item's table.
            OrderLogic.CalcConsumptionAmount();
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 联台下单复制菜品的菜品组标识分隔符
        /// </summary>
        private const string GroupRangeSeparator = "#";

        /// <summary>
        /// Recursively copies the order's id, table id and table name onto the item and its
        /// sub-items. PlaceShopCartItemsByTable later uses that TableId to find the order.
        /// </summary>
        private static void SetItemOrder(OrderItemData item, OrderData order)
        {
            item.OrderId = order.Id;
            item.TableId = order.TableId;
            item.TableName = order.TableName;
            foreach (var sub in item.AllSubItems()) SetItemOrder(sub, order);
        }

        /// <summary>
        /// 购物车菜品按条目的桌台放入联台中该桌台的订单（没有对应订单的留在原订单）
        /// </summary>
        private void PlaceShopCartItemsByTable()
        {
            // Non-joined consumptions are left untouched.
            if (!OrderLogic.IsGroupOrder) return;
            foreach (var item in OrderLogic.GetShopCartItems())
            {
                // Items without a table, or whose table has no order here, stay where they are.
                if (item.TableId <= 0) continue;
                var target = OrderLogic.Orders.FirstOrDefault(t => t.Order.TableId == item.TableId);
                var from = OrderLogic.Orders.First(t => t.OrderItems.Contains(item));
                if (target == null || target == from) continue;
                from.OrderItems.Remove(item);
                SetItemOrder(item, target.Order);
                target.OrderItems.Add(item);
            }
        }

        #endregion
    }
}
