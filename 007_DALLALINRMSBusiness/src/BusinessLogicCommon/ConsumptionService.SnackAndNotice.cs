/*
 * Implements snack-mode actions on the consumption this service has loaded: switching the whole
 * order between take-away and dine-in, flagging that the people count was chosen, parking the cart
 * as a hang order, and printing kitchen notices. Each action works on the OrderLogic and ShopCart
 * set by the service's factory methods, so the service must be created or refreshed first.
 * Database rows are written before the in-memory objects are changed, so later calls on the same
 * service see matching state.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Print;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：快餐堂食/外带，快餐人数已选标记，快餐挂单，出品通知（厨房）
    /// </summary>
    public partial class ConsumptionService
    {
        #region 快餐堂食/外带

        /// <summary>
        /// 快餐设置整单堂食或外带：主订单与消费单的订单类型改为外带（isTakeOut）或堂食，写入订单与消费单
        /// </summary>
        public async Task SnackSetOrderTakeOut(bool isTakeOut)
        {
            var order = OrderLogic.MainOrder?.Order ?? throw new MessageException("订单不存在");
            var orderType = isTakeOut ? OrderType.TakeAway : OrderType.堂食;
            int orderTypeValue = (int)orderType;
            long cid = OrderLogic.Consumption.Id;
            long orderId = order.Id;
            // The order row and the consumption row are updated by Id in two separate commands;
            // the in-memory order and consumption change only after both writes return, so a
            // failing write throws before memory is touched.
            await Db.Updateable<PosOrderInfo>().SetColumns(t => t.OrderType == orderTypeValue).Where(t => t.Id == orderId).ExecuteCommandAsync();
            await Db.Updateable<PosConsumptionInfo>().SetColumns(t => t.OrderType == orderTypeValue).Where(t => t.Id == cid).ExecuteCommandAsync();
            order.OrderType = orderType;
            OrderLogic.Consumption.OrderType = orderType;
        }

        #endregion

        #region 快餐人数

        /// <summary>
        /// 标记主订单已选过快餐人数（订单业务扩展信息 SnackChangedPeopleNum，开单先选人数的提示只出现一次），
        /// 写入订单（保留 business_extra 中的其他信息）
        /// </summary>
        private Task MarkSnackChangedPeopleNumAsync()
        {
            // The key comes from nameof, which keeps it tied to the SnackChangedPeopleNum
            // property; the lambda is the change applied to the extra model for that key.
            return SetMainOrderExtraFlagAsync(nameof(BusinessLogicCommon.OrderAmountLogic.ExtraVModels.OrderBusinessExtraVModel.SnackChangedPeopleNum), e => e.SnackChangedPeopleNum = true);
        }

        #endregion

        #region 快餐挂单

        /// <summary>
        /// 快餐挂单：当前消费单（金额逻辑 json）记为挂单（取单时从中取回购物车菜品，见 ReStoreFromHangOrder），
        /// 然后清空并删除购物车（本设备不再占用该单，下次取新的快餐单）
        /// </summary>
        /// <param name="hangType">挂单类型</param>
        /// <param name="operatorId">操作员Id</param>
        /// <param name="operatorName">操作员</param>
        public async Task SnackHangOrder(int hangType, long operatorId, string operatorName)
        {
            if (OrderLogic?.Consumption == null) throw new MessageException("当前没有可挂起的快餐单");
            // An empty cart is rejected, so a hang order always has at least one cart item to
            // bring back.
            if (OrderLogic.GetShopCartItems().Count == 0) throw new MessageException("购物车没有菜品，无法挂单");
            // HangContent holds the whole serialized amount logic, not only the cart; CartId falls
            // back to 0 when no cart record exists, and StatusCode 1 marks the row live, which
            // DeleteHangOrder later sets to 0.
            var hangOrder = new PosHangOrderInfo
            {
                Id = ConsumptionLogic.GetSnowFlakeId(),
                ConsumptionId = OrderLogic.Consumption.Id,
                CartId = ShopCart?.Id ?? 0,
                HangContent = ConsumptionLogic.SerializeAmountLogic(OrderLogic),
                HangType = hangType,
                Remark = string.Empty,
                CreatedOn = DateTime.Now,
                CreatedBy = operatorId,
                CreatedName = operatorName ?? string.Empty,
                StatusCode = 1
            };
            await Db.Insertable(hangOrder).ExecuteCommandAsync();
            // The cart is cleared and its record deleted only after the hang row is inserted, so a
            // failed insert throws and leaves the cart as it was.
            OrderLogic.ClearShopCart();
            if (ShopCart != null) await Db.Deleteable<PosShopCartInfo>().In(ShopCart.Id).ExecuteCommandAsync();
            // With ShopCart null, the next SaveShopCartAsync creates a new cart record instead of
            // reusing this one.
            ShopCart = null;
        }

        #endregion

        #region 出品通知

        /// <summary>
        /// 单品出品通知：选中的已下单菜品（按订单）各打一张通知单到后厨（厨打单的出品方案）
        /// </summary>
        /// <param name="keys">菜品键（菜品组标识、条目标识或条目Id）</param>
        /// <param name="param">通知内容</param>
        public async Task PrintItemKitNotice(List<string> keys, PrintItemKitNoticeParamVModel param)
        {
            if (param == null || param.Remark.IsNullOrWhiteSpace()) throw new MessageException("请选择通知内容");
            if (keys == null || keys.Count == 0) throw new MessageException("请选择要通知的菜品");
            var items = OrderedItemsByKeys(keys);
            if (items.Count == 0) throw new MessageException("没有可通知的已下单菜品");
            await PrintKitNoticeAsync("单品通知", param.Remark, items);
        }

        /// <summary>
        /// 整单出品通知：每张有已下单菜品的订单打一张通知单到后厨（厨打单的出品方案）
        /// </summary>
        /// <param name="param">通知内容</param>
        public async Task PrintOrderKitNotice(PrintOrderKitNoticeParamVModel param)
        {
            if (param == null || param.Remark.IsNullOrWhiteSpace()) throw new MessageException("请选择通知内容");
            // Only items already sent (not cart items) and not returned (IsReturn 0) go on the
            // whole-order notice.
            var items = OrderLogic.OrderItems.Where(t => !t.IsShopCart && t.IsReturn == 0).ToList();
            if (items.Count == 0) throw new MessageException("订单没有已下单的菜品");
            await PrintKitNoticeAsync("整单通知", param.Remark, items);
        }

        /// <summary>
        /// 通知单（按订单分组）：单号、桌台、通知内容与涉及的菜品
        /// </summary>
        private async Task PrintKitNoticeAsync(string ticketName, string remark, List<OrderItemData> items)
        {
            var printService = new PrintService();
            string operatorName = ServiceContext.Current?.User?.DisplayName;
            // One ticket per order: items are grouped by OrderId, so three items spread over two
            // orders print two tickets.
            foreach (var group in items.GroupBy(t => t.OrderId))
            {
                // When the group's order is not among the loaded orders, the main order is used so
                // the ticket still has a table.
                var order = OrderLogic.Orders.FirstOrDefault(t => t.Order?.Id == group.Key) ?? OrderLogic.MainOrder;
                var model = new FieldsPrintModel
                {
                    TicketName = ticketName,
                    OperatorName = operatorName
                };
                // The table falls back to the consumption's joined table names when the order has
                // no TableName.
                model.Add("单号", OrderLogic.Consumption.SerialNumber)
                    .Add("桌台", order.Order?.TableName ?? OrderLogic.Consumption.TableNames)
                    .Add("通知", remark);
                foreach (var item in group)
                {
                    var name = item.SpecName.IsNullOrWhiteSpace() ? item.ItemName : $"{item.ItemName}({item.SpecName})";
                    // The format 0.## drops trailing zeros, so 2.50 prints as 2.5 and 3.00 as 3.
                    model.Add("菜品", $"{name}×{item.ItemNum:0.##}");
                }
                await printService.AddTicketPrintTask(model, PrintTicketType.KitchenPrint);
            }
            // Each group's ticket is queued inside the loop, and the print records are saved once
            // after all groups.
            await printService.BatchSaveRecord();
        }

        #endregion
    }
}
