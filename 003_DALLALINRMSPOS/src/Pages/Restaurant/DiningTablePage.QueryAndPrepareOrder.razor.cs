/*
 * Clears a table, re-filters the table grid and builds the model for the order-dish dialog on the
 * dining table page. QueryData closes the detail panel, filters allTables through
 * LocalBusiness.FilterTables and copies the fresh status counts into the page's own map before
 * replacing displayTables. PrepareOrderDishDialog loads the consumption service for a table's
 * current order, then narrows dish types and dishes in stages: client binding, dish flags, type
 * membership, the current user's order-dish configs, and finally dropping types left without
 * dishes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalData;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using static System.Net.Mime.MediaTypeNames;
using Task = System.Threading.Tasks.Task;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class DiningTablePage : BasePage, IOrderDishInteractive
    {
        private async Task ClearTableClick()
        {
            // The service is built from the clicked table's current consumption; after ClearTable
            // the table data is re-queried and a refresh message is broadcast, so the grid shows
            // the cleared state before the confirmation appears.
            var consumptionServicet = await ConsumptionService.CreateConsumptionServiceFromShopCart(clickTable.CurrentOrder.ConsumptionId);
            await consumptionServicet.ClearTable();

            await TableOrderDataManager.ManaulQuery();

            LocalMessage.SendTableRefreshMsg();

            await this.AlertDialog.ShowInfoMessage("清台成功");
        }

        private async Task QueryData()
        {
            // The detail panel is closed before the list is rebuilt, which also resets clickTable
            // to a blank model.
            await CloseTableDetail();
            var tableStatusCountMaps = new Dictionary<DiningTableStatusType, int>();

            var tablesQuery = LocalBusiness.FilterTables(allTables, selectedAreaId, searchKeyword, tableStatusCountMaps, currentSelectedStatus, onlineConfig, selectedTableSearchType);

            //更新菜台数量统计
            foreach (var key in this.tableStatusCountMaps.Keys)
            {
                // Only keys already present in the page's map are updated; if FilterTables did not
                // fill a key in the local dictionary, the indexer throws KeyNotFoundException.
                this.tableStatusCountMaps[key] = tableStatusCountMaps[key];
            }

            displayTables = tablesQuery.ToList();
            if (tablePagerComp != null)
            {
                this.isRender = false;
                await InvokeAsync(() =>
                {
                    return Task.CompletedTask;
                });
            }
        }

        /// <summary>
        /// 点餐
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        private async Task<OrderDishInteractive> PrepareOrderDishDialog(TableOrderVModel table)
        {
            // An empty table has no consumption to load, so it is rejected before any service is
            // created.
            if (table.IsEmpty)
            {
                throw new MessageException("桌台没有订单");
            }

            var orderDishInteractive = new OrderDishInteractive(this, this) { PageType = 1 };
            orderDishInteractive.orderDishHelper = new OrderDishHelper(OrderDishHelper.OrderDishFromType.StandardOrder);

            var consumptionService = await ConsumptionService.CreateConsumptionServiceFromShopCart(table.CurrentOrder.ConsumptionId);
            orderDishInteractive.Service = consumptionService;

            var floors = DataCache.Instance.Floors;
            orderDishInteractive.ListTypes = DataCache.Instance.DishTypes;//菜品类别集合
            try
            {
                // Bound dish type ids are looked up in the cache by the client id; if the lookup
                // throws, an empty list is used, and since its count is zero the type filter below
                // is skipped.
                if (orderDishInteractive.BindDishTypeIds == null)
                {
                    List<long> ids = null;
                    if (DataCache.Instance.FindBinderDishTypeIdsBySerial(SecurityUtil.ClientId, out ids))
                    {
                        orderDishInteractive.BindDishTypeIds = ids;
                    }
                }
            }
            catch
            {
                orderDishInteractive.BindDishTypeIds = new List<long>();
            }
            if (orderDishInteractive.BindDishTypeIds?.Count > 0)
            {
                // A type is kept when its id is in the bound ids or appears in its own parent path
                // list; for example, with bound ids {5}, type 5 stays and type 7 with path [1, 3]
                // is dropped.
                orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(t => orderDishInteractive.BindDishTypeIds.Concat(t.DishTypeParentPath ?? new List<long>()).Contains(t.DishTypeId));
            }
            var tableId = table.OrderLogic.MainTableId;
            orderDishInteractive.AllDishList = BusinessLogicBiz.FindDishPriceViewList(tableId);
            var tempListDishes = orderDishInteractive.AllDishList.AsEnumerable();
            // A dish passes only if it is enabled and not a feeding dish, and it is either not a
            // 方案 dish or a 方案 dish whose config allows selling it alone.
            tempListDishes = tempListDishes.Where(o => (o.Dish.IsEnable == 1 && ((o.Dish.DishProperty == DishPropertyType.方案 && o.Dish.Config.IsAllowAloneSale == 1) || o.Dish.DishProperty != DishPropertyType.方案) && o.Dish.IsFeedingDish == 0));//方案菜品如果设置不允许单项销售，需要排除外
            var dishTypeIds = orderDishInteractive.ListTypes.Select(t => t.DishTypeId).ToHashSet();
            // Dishes are then limited to the types that survived the binding filter.
            tempListDishes = tempListDishes.Where(o => dishTypeIds.Contains(o.DishType.DishTypeId));

            //根据点菜员配置限定可点菜品
            if (LocalData.CurrentUser.OrderDishConfigs.IsNullOrEmpty() == false)
            {
                // ItemType 1 entries hold dish ids and ItemType 2 entries hold dish type ids; a
                // dish is allowed when either its id or its type id matches, and users with no
                // configs skip this restriction entirely.
                var canOrderDishIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 1)
                                   .Select(t => t.ItemId).ToHashSet();

                var canOrderDishTypeIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 2)
                   .Select(t => t.ItemId).ToHashSet();

                tempListDishes = tempListDishes.Where(t => canOrderDishIds.Contains(t.Dish.DishId) || canOrderDishTypeIds.Contains(t.DishType.DishTypeId));
            }

            orderDishInteractive.ListDishes = tempListDishes.ToList();//所有菜品集合
            //订制菜品数据
            orderDishInteractive.CookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId).ToDictionary(k => k.Key, d => d.ToList());

            // When several price views share a DishId, only the first one in list order is kept in
            // the map.
            orderDishInteractive.PriceDishMaps = orderDishInteractive.ListDishes
                                                .GroupBy(g => g.Dish.DishId)
                                                .ToDictionary(k => k.Key, v => v.FirstOrDefault());

            dishTypeIds = orderDishInteractive.ListDishes.Select(t => t.DishType.DishTypeId).ToHashSet();
            var useDishTypes = orderDishInteractive.ListTypes.Where(t => dishTypeIds.Contains(t.DishTypeId));
            // Types are narrowed again to those that still have at least one listed dish, using
            // the same parent-path rule as the binding filter.
            orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(t => dishTypeIds.Concat(t.DishTypeParentPath ?? new List<long>()).Contains(t.DishTypeId));

            return orderDishInteractive;
        }

        private async Task CloseTableDetail()
        {
            // The selected table is reset to a blank model and the detail panel is hidden.
            clickTable = new TableOrderVModel();
            showOrderDetail = false;
            // Rendered straight away so the detail panel closes.
            this.StateHasChanged();
            await Task.CompletedTask;
        }
    }
}
