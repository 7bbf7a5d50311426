/*
 * Prepares order data and print models for template tickets. GetOrderPrintData deep-clones the
 * order items and keeps only those the ticket-out plan covers. It can merge duplicates through
 * MergeItems, then splits the items into one OrderPrintData per dish for GoodTick, or one for the
 * whole order for other types. GetPrintModel finishes a model in place: it composes the ticket
 * title, fills shop and operator through FillShopAndOperator, and swaps in dish aliases when the
 * plan asks for them. AddTicketPrintTask also calls FillShopAndOperator before a ticket is built.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Print.PrintModel;

namespace DALLALIN.RMS.Business.Services.Print
{
    public partial class PrintService
    {
        #region 模板小票

        /// <summary>
        /// 订单类小票的分单：按出品方案筛选菜品（方案明细为空时不筛选），按设置合并相同菜品/套餐内相同子菜，
        /// 菜品单（GoodTick）每个菜品一张，其他小票整单一张；没有菜品时返回空列表
        /// </summary>
        /// <param name="order">订单</param>
        /// <param name="orderItems">菜品</param>
        /// <param name="ticketType">小票类型</param>
        /// <param name="config">出品方案中该小票的打印设置</param>
        /// <param name="ticketOutVModel">出品方案</param>
        public static List<OrderPrintData> GetOrderPrintData(OrderData order, List<OrderItemData> orderItems, PrintTicketType ticketType, TicketOutPrintConfig config, TicketOutVModel ticketOutVModel)
        {
            // Items are deep-cloned because MergeItems adds quantities into the item it keeps, so
            // the caller's list and item objects stay unchanged.
            var items = (orderItems ?? new List<OrderItemData>()).Select(t => t.DeepCloneByEmit()).ToList();

            var details = ticketOutVModel?.TicketOutDetails ?? new List<TicketOutDetailsModel>();
            if (details.Count > 0)
            {
                // An item passes if either its ItemId or its ItemTypeId is listed in the plan
                // details, so a plan can pick single dishes or whole dish types. Sub-dishes are
                // tested on their own, not together with their parent.
                var dataIds = details.Select(t => t.DataId).ToHashSet();
                items = items.Where(t => dataIds.Contains(t.ItemId) || dataIds.Contains(t.ItemTypeId)).ToList();
            }

            if (config?.MergeSameDish == 1)
            {
                // The first pass merges only top-level dishes and the second only package
                // sub-dishes. The key includes ParentItemId, so sub-dishes merge only under the
                // same parent item.
                items = MergeItems(items, t => t.ParentItemId == 0);
            }
            if (config?.MergePackageSameSubDish == 1)
            {
                items = MergeItems(items, t => t.ParentItemId != 0);
            }

            var result = new List<OrderPrintData>();
            // Null orderItems, an empty list, or a plan that filters out every item all end here
            // with an empty list.
            if (items.Count == 0)
            {
                return result;
            }
            if (ticketType == PrintTicketType.GoodTick)
            {
                foreach (var item in items.Where(t => t.ParentItemId == 0))
                {
                    var ticketItems = new List<OrderItemData> { item };
                    // Example: A (Id 1, ParentItemId 0), B (ParentItemId 1) and C (ParentItemId 9,
                    // parent filtered out) give the ticket [A, B] here and [C] in the loop below.
                    ticketItems.AddRange(items.Where(t => t.ParentItemId != 0 && t.ParentItemId == item.Id));
                    result.Add(NewOrderPrintData(order, ticketItems, ticketOutVModel));
                }
                // 父菜品不在本方案中的子菜各自一张
                var parentIds = items.Where(t => t.ParentItemId == 0).Select(t => t.Id).ToHashSet();
                foreach (var item in items.Where(t => t.ParentItemId != 0 && !parentIds.Contains(t.ParentItemId)))
                {
                    result.Add(NewOrderPrintData(order, new List<OrderItemData> { item }, ticketOutVModel));
                }
            }
            else
            {
                // Non-GoodTick types print every remaining item, parents and sub-dishes alike, on
                // one ticket.
                result.Add(NewOrderPrintData(order, items, ticketOutVModel));
            }
            return result;
        }

        private static OrderPrintData NewOrderPrintData(OrderData order, List<OrderItemData> items, TicketOutVModel ticketOutVModel)
        {
            // The print data and the OrderModel get separate list instances that hold the same
            // item objects.
            return new OrderPrintData
            {
                OrderItems = items,
                OrderModel = new OrderModel(order, null, new List<OrderItemData>(items)),
                TicketOutVModel = ticketOutVModel
            };
        }

        /// <summary>
        /// 合并相同菜品（同父菜品、菜品、规格、单价、备注、退菜状态），数量相加；不符合条件的菜品原样保留
        /// </summary>
        private static List<OrderItemData> MergeItems(List<OrderItemData> items, Func<OrderItemData, bool> canMerge)
        {
            var result = new List<OrderItemData>();
            // The key is parent, dish, spec, price, remark (null counted as empty) and return
            // flag; only items with equal values in all six merge.
            var merged = new Dictionary<(long, long, long, decimal, string, int), OrderItemData>();
            foreach (var item in items)
            {
                if (!canMerge(item))
                {
                    result.Add(item);
                    continue;
                }
                var key = (item.ParentItemId, item.ItemId, item.SpecId, item.ItemPrice, item.Remark ?? string.Empty, item.IsReturn);
                // Example: two matching items with ItemNum 1 and 2 leave the first one in place
                // with ItemNum 3 and drop the second. The result keeps the order in which items
                // were first seen.
                if (merged.TryGetValue(key, out var first))
                {
                    first.ItemNum += item.ItemNum;
                    continue;
                }
                merged[key] = item;
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// 模板小票的打印模型：补上小票名称（出品方案名称在后）、门店名称、操作员，
        /// 出品方案设置打印菜品别名时订单菜品名称换成别名
        /// </summary>
        /// <param name="model">打印模型</param>
        /// <param name="ticketType">小票类型</param>
        /// <param name="ticketOutVModel">出品方案（可为空）</param>
        /// <param name="ticket">小票样式模板</param>
        /// <param name="repairTitle">补打标题（补打时在小票名称后注明）</param>
        public static T GetPrintModel<T>(T model, PrintTicketType ticketType, TicketOutVModel ticketOutVModel, Ticket ticket, string repairTitle) where T : BasePrintModel
        {
            if (model == null)
            {
                // A null model throws, while a missing ticket style throws MessageException so the
                // message reaches the user.
                throw new ArgumentNullException(nameof(model));
            }
            if (ticket == null)
            {
                throw new MessageException("小票样式不存在");
            }
            // Example: an empty TicketName, a plan named P and repairTitle R give the ticket
            // type's description followed by "(P)[R]". The model passed in is changed and
            // returned, not copied.
            var ticketName = model.TicketName.IsNullOrWhiteSpace() ? ticketType.GetDescription() : model.TicketName;
            var ticketOutName = ticketOutVModel?.TicketOut?.TicketOutName;
            if (!ticketOutName.IsNullOrWhiteSpace())
            {
                ticketName = $"{ticketName}({ticketOutName})";
            }
            if (!repairTitle.IsNullOrWhiteSpace())
            {
                ticketName = $"{ticketName}[{repairTitle}]";
            }
            model.TicketName = ticketName;
            // Shop and operator are filled only where blank, so values the caller set stay.
            FillShopAndOperator(model);
            // Only a PrintOrderModel with an OrderModel is affected, and only items with a
            // non-blank alias are renamed. This overwrites ItemName on those item objects.
            if (ticketOutVModel?.TicketOut?.IsPrintDishAlias == 1 && model is PrintOrderModel orderModel && orderModel.OrderModel != null)
            {
                foreach (var item in orderModel.OrderModel.OrderItems.Where(t => !t.ItemAlias.IsNullOrWhiteSpace()))
                {
                    item.ItemName = item.ItemAlias;
                }
            }
            return model;
        }

        /// <summary>
        /// 打印模型没有门店名称、操作员时，补上本店名称和当前登录员工
        /// </summary>
        private static void FillShopAndOperator(BasePrintModel model)
        {
            if (model.OrgName.IsNullOrWhiteSpace())
            {
                model.OrgName = ShopConfig.Instance.ShopName;
            }
            if (model.OperatorName.IsNullOrWhiteSpace())
            {
                // The operator comes from the current user's DisplayName and stays null when there
                // is no context or user.
                model.OperatorName = ServiceContext.Current?.User?.DisplayName;
            }
        }

        #endregion
    }
}
