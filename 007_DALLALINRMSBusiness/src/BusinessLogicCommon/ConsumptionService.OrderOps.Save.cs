/*
 * Places shop-cart dishes as orders for snack and standard dining. Both entry points run
 * SaveSelectedShopCartItemsAsync. That method checks the status, adds must-order dishes,
 * optionally re-homes cart items by table for joined tables, and picks the selected cart items. It
 * then checks sale-out, lifts unselected items out, writes the order, prints, puts the unselected
 * items back into the cart, logs and requests upload. The snack path afterwards either releases
 * this device's cart or recreates an empty locked cart row for the device.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：快餐下单、正餐下单（指定的购物车菜品、售罄检查、划菜、下单必点菜品）
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 快餐下单：购物车中指定的菜品（GroupUniKeys 为空时全部）下单，快餐单改为快餐已下单；
        /// CheckSaleout 时先检查售罄。
        /// createNewOrder 为 true 时本设备不再占用该单（下次取新的快餐单），否则本设备的购物车仍挂在该单上
        /// </summary>
        public async Task SaveSnackOrder(OrderDishParam param, bool createNewOrder)
        {
            if (param == null) throw new MessageException("参数错误");
            // The device serial and terminal are read before ordering so that a cart can be
            // recreated for the same device below if ShopCart is null afterwards.
            string deviceSn = ShopCart?.DeviceSn;
            long terminalId = ShopCart?.TerminalId ?? 0;
            await SaveSelectedShopCartItemsAsync(param, null);
            if (createNewOrder)
            {
                long cid = OrderLogic.Consumption.Id;
                // Only this consumption's non-hung carts are deleted. Hung carts (IsHang ≠ 0)
                // stay.
                await Db.Deleteable<PosShopCartInfo>().Where(t => t.ConsumptionId == cid && t.IsHang == 0).ExecuteCommandAsync();
                ShopCart = null;
                return;
            }
            // An empty, locked cart row with content "[]" keeps the device attached to this snack
            // order. It is created only when a device serial was known.
            if (ShopCart == null && !string.IsNullOrEmpty(deviceSn))
            {
                ShopCart = new PosShopCartInfo
                {
                    Id = ConsumptionLogic.GetSnowFlakeId(),
                    StatusCode = 1,
                    ConsumptionId = OrderLogic.Consumption.Id,
                    OrderType = 1,
                    TerminalId = terminalId,
                    DeviceSn = deviceSn,
                    Content = "[]",
                    LockStatus = 1,
                    CreatedOn = DateTime.Now
                };
                await Db.Insertable(ShopCart).ExecuteCommandAsync();
            }
        }

        /// <summary>
        /// 正餐下单：选中的必点菜品先加入购物车；购物车中指定的菜品（GroupUniKeys 为空时全部）下单；
        /// IsCrossDish 时菜品按条目的桌台放入联台中对应的订单（见联台下单桌台范围）；CheckSaleout 时先检查售罄
        /// </summary>
        public async Task StandartSaveOrder(OrderDishParam param, List<OrderItemData> mustItems = null)
        {
            if (param == null) throw new MessageException("参数错误");
            await SaveSelectedShopCartItemsAsync(param, mustItems);
        }

        private async Task SaveSelectedShopCartItemsAsync(OrderDishParam param, List<OrderItemData> mustItems)
        {
            var status = OrderLogic.Consumption.ConsumptionStatus;
            if (status == DiningOrderStatus.ClearPaid || status == DiningOrderStatus.LeftTable || status == DiningOrderStatus.Cancel || status == DiningOrderStatus.BackOrdered)
            {
                throw new MessageException("订单已结束，不能下单");
            }
            if (mustItems != null && mustItems.Count > 0)
            {
                // Must-order dishes with a quantity of 0 or less are skipped.
                OrderLogic.AddToShopCart(mustItems.Where(t => t.ItemNum > 0).ToList());
            }
            if (param.IsCrossDish) PlaceShopCartItemsByTable();
            var keys = param.GroupUniKeys ?? new List<string>();
            var cartItems = OrderLogic.GetShopCartItems();
            // Empty keys select the whole cart. Otherwise an item matches by its group flag, by
            // its own Guid, or by a non-empty principal-child flag.
            var selected = keys.Count == 0
                ? cartItems
                : cartItems.Where(t => keys.Contains(t.GroupUniFlag) || keys.Contains(t.Guid) || (!string.IsNullOrEmpty(t.PrincipalChildUniFlag) && keys.Contains(t.PrincipalChildUniFlag))).ToList();
            if (selected.Count == 0) throw new MessageException("没有要下单的商品！");
            if (param.CheckSaleout) await CheckSaleout(selected);

            // 未选中的购物车菜品先取出，下单后放回购物车
            var kept = cartItems.Except(selected).Select(t => (item: t, order: OrderLogic.Orders.First(o => o.OrderItems.Contains(t)))).ToList();
            foreach (var (item, order) in kept) order.OrderItems.Remove(item);
            string deviceSn = ShopCart?.DeviceSn;
            long terminalId = ShopCart?.TerminalId ?? 0;
            await WriteOrder(param.OperatorId, param.OperatorName);
            // 下单打印：厨打单（每个菜品一张）、菜品单（客看单，每张订单一张）
            if (param.PrintKitBill) await PrintKitchenItemsAsync(selected, true, false, false);
            if (param.PrintTableBill) await PrintTableBillAsync(selected, false);
            if (kept.Count > 0)
            {
                foreach (var (item, order) in kept) order.OrderItems.Add(item);
                // Amounts are recalculated after the kept items return, before the cart is saved
                // under the device captured earlier.
                OrderLogic.CalcConsumptionAmount();
                await SaveShopCartAsync(terminalId, deviceSn);
            }
            var db = Db;
            var names = string.Join("、", selected.Select(t => $"{t.ItemName}×{t.ItemNum:0.##}"));
            await AddOperationLogAsync(db, OrderLogic.Consumption, LogOperationType.OrderDishes, "下单", "下单：" + names, param.OperatorId, param.OperatorName, 0, null);
            // 未结账的消费单随下单上传（云端营业数据的未结账按它统计）
            NotifyUpload(OrderLogic.Consumption.Id);
        }

        /// <summary>
        /// 售罄检查：长期沽清、今日沽清的菜品不能下单；按总数沽清的菜品（剩余数不小于 0 时）下单数量不能超过剩余数
        /// </summary>
        private static async Task CheckSaleout(List<OrderItemData> items)
        {
            // Each dish and all its sub-items with ItemId > 0 are checked. Grouping by (ItemId,
            // SpecId) adds up the same dish and spec across lines.
            var all = items.SelectMany(t => new[] { t }.Concat(t.AllSubItems())).Where(t => t.ItemId > 0).ToList();
            var saleouts = await new DishSaleOutBusiness().GetDishOrCookingSaleOutList(all.Select(t => t.ItemId).Distinct().ToList());
            foreach (var group in all.GroupBy(t => (t.ItemId, t.SpecId)))
            {
                // A sale-out record with SpecId 0 covers every spec of the dish.
                var saleout = saleouts.FirstOrDefault(t => t.DishId == group.Key.ItemId && (t.SpecId == 0 || t.SpecId == group.Key.SpecId));
                if (saleout == null) continue;
                string name = group.First().ItemName;
                if (saleout.SaleOutType == DishSaleOutType.Permanent || saleout.SaleOutType == DishSaleOutType.EndDay)
                {
                    throw new MessageException($"{name}已售罄");
                }
                decimal num = group.Sum(t => t.ItemNum);
                // Example: 3 remaining and two lines of 2 give 4 > 3, which throws "…剩余3份，不足4份". A
                // negative TotalSaleNum disables the limit.
                if (saleout.SaleOutType == DishSaleOutType.LimitedForTotal && saleout.TotalSaleNum >= 0 && num > saleout.TotalSaleNum)
                {
                    throw new MessageException($"{name}剩余{saleout.TotalSaleNum:0.##}份，不足{num:0.##}份");
                }
            }
        }
    }
}
