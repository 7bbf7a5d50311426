/*
 * Replaces or clears the packing-box (LunchBox) lines in the shopping cart. Both public methods
 * first strip every existing box line through RemoveShopCartPackingBoxes. They then either add the
 * new boxes or only recalculate, and finally persist the cart with SaveShopCartAsync.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Business.Services
{
    public partial class ConsumptionService
    {
        #region 餐盒

        /// <summary>
        /// 购物车餐盒整体替换：移除购物车中已有的餐盒条目，加入 boxes（键为所属菜品组标识与餐盒菜品Id，见 GetPackingBoxes），重算并保存购物车
        /// </summary>
        public async Task SetAllShopCartPackingBox(Dictionary<string, OrderItemData> boxes)
        {
            // Old boxes are removed first, so a repeated call replaces them instead of adding
            // duplicates; an empty dictionary leaves the cart with no boxes.
            RemoveShopCartPackingBoxes();
            OrderLogic.AddToShopCart(boxes.Values.ToList());
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 移除购物车中的全部餐盒条目（转为堂食时），重算并保存购物车
        /// </summary>
        public async Task RemoveAllShopCartPackingBox()
        {
            RemoveShopCartPackingBoxes();
            // Nothing is added here, unlike SetAllShopCartPackingBox, so the amounts are
            // recalculated directly before the save.
            OrderLogic.CalcConsumptionAmount();
            await SaveShopCartAsync();
        }

        private void RemoveShopCartPackingBoxes()
        {
            foreach (var box in OrderLogic.GetShopCartItems().Where(t => t.ItemType == OrderDishItemType.LunchBox).ToList())
            {
                OrderLogic.RemoveShopCartItem(box.GroupUniFlag);
            }
        }

        #endregion
    }
}
