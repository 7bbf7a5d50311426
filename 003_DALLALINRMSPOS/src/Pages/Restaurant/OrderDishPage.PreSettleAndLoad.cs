/*
 * Builds the dish types and dishes shown in the ordering dialog, and handles pre-settle and
 * incoming order messages for it. LoadDatas chains filters over the cached menu: client-bound
 * types first, then sellable dishes, then the user's allowed items. It then derives lookup maps,
 * promotion info and per-order-dish print history before refreshing ordered and sold-out data.
 * OnOrderDishChanged closes the dialog when the shown order changes, and sold-out events refresh
 * sold-out data.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.BizModel;
using DALLALIN.RMS.BusinessLogicCommon.BizModel.CommonConditions;
using DALLALIN.RMS.BusinessLogicCommon.BizModel.Menu;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Interfaces.Delivery;
using DALLALIN.RMS.Business.Interfaces.OrderServiceTable;
using DALLALIN.RMS.Business.Printers;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Global;
using DALLALIN.RMS.Common.LocalStore;
using DALLALIN.RMS.Common.Utils;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModelDtos.Restaurant.POSv2.ConOrders;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.Utils.SysInfo;
using DALLALIN.RMS.POS.Common.Apps.OnlineOrders;
using DALLALIN.RMS.POS.Common.Models;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.ViewModels.RestaurantPosViews;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Dialogs;
using DALLALIN.RMS.POS.Helpers.Pos;
using DALLALIN.RMS.POS.Helpers.Pos.Orders;
using DALLALIN.RMS.POS.Models.Device;
using DALLALIN.RMS.POS.ServerRunners;
using DALLALIN.RMS.POS.MsgLogic;
using DALLALIN.RMS.POS.Helpers.PrintLabels;
using DALLALIN.RMS.POS.Cores.Interactives;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class OrderDishPage:BaseDialog<OrderDishPageResult>,IOrderDishInteractive
    {
        /// <summary>
        /// The lock decision is made before the pre-settle runs, from the order status at that
        /// moment. Locking needs both TableLocking and AutoTableLockingSettings to equal 1.
        /// </summary>
        private async Task DoOrderPreSettle()
        {
            // 2025-06-16 预算时锁定订单
            var isLock = false;
            // With no consumption service or order, the left side is null, which is unequal to the
            // status, so such an order still counts as not settled.
            if (this.consumptionService?.OrderLogic?.Consumption?.ConsumptionStatus != DiningOrderStatus.已结账)
            {
                if (DataCache.Instance.OnlineConfig.TableLocking == 1
                    && DataCache.Instance.OnlineConfig.AutoTableLockingSettings == 1)
                {
                    isLock = true;
                }
            }

            await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.OrderPreSettle,
            });

            if (isLock)
            {
                // The lock operation is sent only after the pre-settle operation has completed.
                await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                {
                    EventType = OrderOpeationEventType.LockOrder,
                });
            }
        }
        
        /// <summary>
        /// Order matters: each filter below narrows the previous result, and the type list is
        /// pruned again once the final dish list is known.
        /// </summary>
        private async Task LoadDatas()
        {
            floors = DataCache.Instance.Floors;
            orderDishInteractive.ListTypes = DataCache.Instance.DishTypes;

            // 绑定了菜品分类时，取此屏的分类数据
            try
            {
                List<long> typeIds = null;
                // Bound type ids are looked up only when none are set yet. If the lookup throws,
                // an empty list is stored, which leaves all types visible.
                if (orderDishInteractive.BindDishTypeIds == null 
                    && DataCache.Instance.FindBinderDishTypeIdsBySerial(SecurityUtil.ClientId, ref typeIds))
                {
                    orderDishInteractive.BindDishTypeIds = typeIds;
                }
            }
            catch
            {
                orderDishInteractive.BindDishTypeIds = [];
            }

            if (orderDishInteractive.BindDishTypeIds?.Count > 0)
            {
                orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(t => orderDishInteractive.BindDishTypeIds.Contains(t.DishTypeId));
            }

            orderDishInteractive.AllDishList = BusinessLogicBiz.FindDishPriceViewList(groupSelectedTableId, null);
            var enumerable = orderDishInteractive.AllDishList.AsEnumerable();
            // Keeps enabled, non-feeding dishes. A 单菜 dish also needs IsAllowAloneSale equal to 1,
            // while other dish properties skip that check; for example, a 单菜 with IsAllowAloneSale
            // 0 is dropped.
            enumerable = enumerable.Where(o =>
                 o.Dish.IsEnable == 1
                 && (o.Dish.DishProperty == DishPropertyType.单菜 && o.Dish.Config.IsAllowAloneSale == 1 || o.Dish.DishProperty != DishPropertyType.单菜)
                 && o.Dish.IsFeedingDish == 0);

            var dishTypeIds = orderDishInteractive.ListTypes.Select(t => t.DishTypeId).ToHashSet();
            enumerable = enumerable.Where(o => dishTypeIds.Contains(o.DishType.DishTypeId));

            // With no order-dish configs, the user may order everything. Otherwise a dish passes
            // when its own id is listed with ItemType 1 or its type id is listed with ItemType 2.
            if (!LocalData.CurrentUser.OrderDishConfigs.IsNullOrEmpty())
            {
                var canOrderDishIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 1).Select(t => t.ItemId).ToHashSet();//菜品
                var canOrderDishTypeIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 2).Select(t => t.ItemId).ToHashSet();//菜品分类

                enumerable = enumerable.Where(t => canOrderDishIds.Contains(t.Dish.DishId) || canOrderDishTypeIds.Contains(t.DishType.DishTypeId));
            }

            orderDishInteractive.ListDishes = enumerable.ToList();
            orderDishInteractive.CookingMappingDishIdList = DataCache.Instance.DishRequestMaps
                .GroupBy(l => l.DishId).ToDictionary(k => k.Key, d => d.ToList());

            dishTypeIds = orderDishInteractive.ListDishes.Select(t => t.DishType.DishTypeId).ToHashSet();
            // Keeps types with MenuId 0 plus any type sharing a menu with a type that still has a
            // dish. If type A in menu 5 has dishes and type B in menu 5 has none, B stays; a menu
            // 7 type is removed when no menu 7 type has dishes.
            var useDishTypes = orderDishInteractive.ListTypes.Where(t => dishTypeIds.Contains(t.DishTypeId));
            
            // 筛选分类列表
            orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(t => t.MenuId == 0 
                || useDishTypes.Select(td => td.MenuId).Distinct().Contains(t.MenuId));

            // When a dish id has several price rows, the first one in list order is kept.
            orderDishInteractive.PriceDishMaps = orderDishInteractive.ListDishes.GroupBy(g => g.Dish.DishId).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            if (consumptionService != null)
            {
                consumptionService.CalcDishesPromoInfo(orderDishInteractive.ListDishes);
                
                // 根据 OrderDish 加载相关打印记录
                var records = await PrintRecordService.GetPrintOrderDishRecordListByOrderId(consumptionService.OrderLogic.GroupOrderedIds);
                foreach (var item in records)
                {
                    // Each record lists its order dishes as a comma-separated id string. Empty
                    // entries are skipped, and the record's time and error are appended under
                    // every id it lists.
                    foreach (string r in item.OrderDishIds.Split(",", StringSplitOptions.RemoveEmptyEntries))
                    {
                        long orderDishId = r.ToLong(0);
                        // Fetches the existing list for the id or starts a new one, then stores it
                        // back, so later records for the same id accumulate.
                        orderDishPrintRecords.TryGetValue(orderDishId, out var list);
                        if (list == null)
                        {
                            list = [];
                        }

                        list.Add(new PrintOrderDishRecord()
                        {
                            CreatedOn = item.CreatedOn,
                            PrintErrorMsg = item.PrintErrorMsg
                        });

                        orderDishPrintRecords[orderDishId] = list;
                    }
                }
            }

            await RefreshOrderDishes();
            await RefreshDishSaleOutCacheData();
        }

        private bool IsCurrentOrder(EventsManager.MsgEventArgs e)
        {
            // The message payload is text parsed into an OrderMsgVO. It matches when its order id
            // equals the group's shown order id.
            var data = e.Data.ToString().DeserializeObject<OrderMsgVO>();
            return data.DiningOrder.DiningOrderId == groupInfo.ShowConOrderId;
        }
        async void OnOrderDishPrinted(object sender, EventsManager.MsgEventArgs e)
        {
        }

        async Task OnOrderDishChanged(object sender, EventsManager.MsgEventArgs e)
        {
            // Changes to other orders are ignored; a change to the shown order closes this dialog
            // through Invoke.
            if (!IsCurrentOrder(e))
                return;

            await this.Invoke(async() =>
            {
                await Close();
            });
        }

        async void OnDishSaleOutCacheEvent(object sender,EventsManager.MsgEventArgs e)
        {
            await this.Invoke(async () =>
            {
                await RefreshDishSaleOutCacheData();
                // Warns only while adding to the current order and when an already ordered dish id
                // is in SaleOutDishs, checked against the BiDish table.
                if(addToCurrentOrder && consumptionService.ConsumptionOrdereds.Any(t => SqlSugarHelper.Db.Queryable<BiDish>().Where(l => orderDishInteractive.SaleOutDishs.Contains(l.DishId) && l.DishId == t.DishId).Any()))
                {
                    PopupService.ShowErrorMessageAsync("耗尽的原料和菜品中包含了已点的菜，请及时更新数据或调整菜品关联信息");
                }
                // RampResultDishs is cleared after every sold-out event, whether or not a warning
                // was shown.
                RampResultDishs.Clear();
            });
        }

        async void OnOrderLocked(object sender, EventsManager.MsgEventArgs e)
        {
        }
    }

    /// <summary>
    /// Returned by the dialog: an integer Type and a string ResultData.
    /// </summary>
    public class OrderDishPageResult
    {
        public int Type { get; set; }
        public string ResultData { get; set; }
    }

}
