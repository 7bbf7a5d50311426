using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class OrderDishPage
    {
        /// <summary>
        /// 加载菜谱：可点的菜品、分类与已下单菜品的出单记录（原在不参与编译的 OrderDishPage.PreSettleAndLoad.cs 中，RefreshDishData 调用）
        /// </summary>
        private async Task LoadDatas()
        {
            floors = DataCache.Instance.Floors;
            orderDishInteractive.ListTypes = DataCache.Instance.DishTypes;

            // 绑定了菜品分类时，取此屏的分类数据
            try
            {
                List<long> typeIds = null;
                // A binding already set on the interactive wins; the cache is consulted only when
                // none is set.
                if (orderDishInteractive.BindDishTypeIds == null 
                    && DataCache.Instance.FindBinderDishTypeIdsBySerial(SecurityUtil.ClientId, out typeIds))
                {
                    orderDishInteractive.BindDishTypeIds = typeIds;
                }
            }
            catch
            {
                // A failed lookup leaves an empty binding, which the count check below treats as
                // no filter.
                orderDishInteractive.BindDishTypeIds = [];
            }

            // With no bound category ids, every cached category stays available.
            if (orderDishInteractive.BindDishTypeIds?.Count > 0)
            {
                orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(t => orderDishInteractive.BindDishTypeIds.Contains(t.DishTypeId));
            }

            orderDishInteractive.AllDishList = BusinessLogicBiz.FindDishPriceViewList(groupSelectedTableId, null);
            var enumerable = orderDishInteractive.AllDishList.AsEnumerable();
            // Keeps enabled dishes that are not feeding dishes; a single dish must also allow sale
            // on its own.
            enumerable = enumerable.Where(o =>
                 o.Dish.IsEnable == 1
                 && (o.Dish.DishProperty == DishPropertyType.单菜 && o.Dish.Config.IsAllowAloneSale == 1 || o.Dish.DishProperty != DishPropertyType.单菜)
                 && o.Dish.IsFeedingDish == 0);

            var dishTypeIds = orderDishInteractive.ListTypes.Select(t => t.DishTypeId).ToHashSet();
            enumerable = enumerable.Where(o => dishTypeIds.Contains(o.DishType.DishTypeId));

            // An empty or null staff config means no restriction; otherwise a dish passes if
            // either its dish id or its category id is listed.
            if (!LocalData.CurrentUser.OrderDishConfigs.IsNullOrEmpty())
            {
                // ItemType 1 lists dish ids and ItemType 2 lists category ids.
                var canOrderDishIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 1).Select(t => t.ItemId).ToHashSet();//菜品
                var canOrderDishTypeIds = LocalData.CurrentUser.OrderDishConfigs.Where(t => t.ItemType == 2).Select(t => t.ItemId).ToHashSet();//菜品分类

                enumerable = enumerable.Where(t => canOrderDishIds.Contains(t.Dish.DishId) || canOrderDishTypeIds.Contains(t.DishType.DishTypeId));
            }

            orderDishInteractive.ListDishes = enumerable.ToList();
            orderDishInteractive.CookingMappingDishIdList = DataCache.Instance.DishRequestMaps
                .GroupBy(l => l.DishId).ToDictionary(k => k.Key, d => d.ToList());

            // Recomputed from the filtered dishes, as the table page does, so that only categories
            // holding a sellable dish, and their parents, remain.
            dishTypeIds = orderDishInteractive.ListDishes.Select(t => t.DishType.DishTypeId).ToHashSet();

            // 筛选分类列表
            orderDishInteractive.ListTypes = orderDishInteractive.ListTypes.FindAll(t => dishTypeIds.Concat(t.DishTypeParentPath ?? new List<long>()).Contains(t.DishTypeId));

            // Keyed by DishId, keeping the first price row when a dish has several.
            orderDishInteractive.PriceDishMaps = orderDishInteractive.ListDishes.GroupBy(g => g.Dish.DishId).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            if (consumptionService != null)
            {
                consumptionService.CalcDishesPromoInfo(orderDishInteractive.ListDishes);
                
                // 根据 OrderDish 加载相关打印记录
                var records = await PrintRecordService.GetPrintOrderDishRecordListByOrderId(consumptionService.OrderLogic.GroupOrderedIds);
                foreach (var item in records)
                {
                    // OrderDishIds is a comma-separated id list, so one print record attaches to
                    // each dish it names; "12,,15" yields 12 and 15.
                    foreach (string r in item.OrderDishIds.Split(",", StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Text that does not parse becomes id 0.
                        long orderDishId = r.ToLong(0);
                        orderDishPrintRecords.TryGetValue(orderDishId, out var list);
                        if (list == null)
                        {
                            list = [];
                        }

                        list.Add(new BiPrinterInfo()
                        {
                            PrintTime = item.CreatedOn,
                            PrintErrorMsg = item.PrintErrorMsg
                        });

                        // Stored back because a new list is not yet in the dictionary.
                        orderDishPrintRecords[orderDishId] = list;
                    }
                }
            }

            // Runs after the print records are gathered, so the refreshed dishes can see them.
            await RefreshOrderDishes();
            await RefreshDishSaleOutCacheData();
        }
    }
}
