/*
 * Collects the packing boxes of take-out dishes, keyed by packing-box key so each key contributes
 * one box. One overload returns the boxes when dishes are added to a snack order; the other writes
 * the boxes of submitted items into the shop cart through SetAllShopCartPackingBox.
 */
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 点单系统服务：外带菜品的打包盒
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 快餐加菜：加入的外带菜品对应的打包盒（同一打包盒键只取一次，后面的菜品覆盖前面的）；
        /// 非快餐单或没有外带菜品时为空
        /// </summary>
        private static List<OrderItemData> GetPackingBoxChildItems(ConsumptionService service, List<OrderItemData> items)
        {
            // An order that is not a snack, or a missing service, logic or consumption, gives an
            // empty list.
            if (service?.OrderLogic?.Consumption?.OrderProperty != OrderPropertyType.Snack)
            {
                return [];
            }

            if (items.IsNullOrEmpty())
            {
                return [];
            }

            var result = new Dictionary<string, OrderItemData>();
            foreach (var item in items.Where(x => x != null && x.IsTakeOut == 1))
            {
                var packingBoxes = ConsumptionService.GetPackingBoxes(item);
                if (packingBoxes is null || packingBoxes.Count == 0)
                {
                    continue;
                }

                foreach (var packingBox in packingBoxes.Where(x => x.Value != null))
                {
                    // Later dishes overwrite earlier ones: if dishes A then B both yield key K,
                    // only B's box is kept; null boxes are skipped.
                    result[packingBox.Key] = packingBox.Value;
                }
            }

            return result.Values.ToList();
        }

        /// <summary>
        /// 下单前：提交的外带菜品的打包盒写入购物车（同一打包盒键只取一次）；没有打包盒时购物车不变
        /// </summary>
        private async Task GetPackingBoxChildItems(ConsumptionService service, List<ShowOrderItemVModel> submittedShowItems)
        {
            if (submittedShowItems.IsNullOrEmpty())
            {
                return;
            }

            var result = new Dictionary<string, OrderItemData>();
            // No snack-order check here, unlike the overload above; a null dictionary skips the
            // item, and null box values are copied as they are.
            foreach (var item in submittedShowItems.Where(x => x?.Item != null && x.Item.IsTakeOut == 1))
            {
                var packingBoxes = ConsumptionService.GetPackingBoxes(item.Item);
                if (packingBoxes is null)
                {
                    continue;
                }

                foreach (var key in packingBoxes.Keys)
                {
                    result[key] = packingBoxes[key];
                }
            }

            // The cart is only written when at least one box was found.
            if (result.Count > 0)
            {
                await service.SetAllShopCartPackingBox(result);
            }
        }
    }
}
