/*
 * Changes shop-cart items in place (new spec, edited package sub-items) and clears the takeout
 * flag on selected items. Each change is made on the service's OrderLogic and followed by
 * SaveShopCartAsync. Clearing takeout also saves the consumption in a transaction when any
 * selected item has already been ordered.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Exceptions;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：购物车菜品换规格、套餐/一品多吃换子菜、取消外带
    /// </summary>
    public partial class ConsumptionService
    {
        #region 购物车菜品换规格、换子菜

        /// <summary>
        /// 购物车菜品换规格（按菜品组标识或条目标识）：换成新规格及其售价，重算并保存购物车
        /// </summary>
        public async Task ChangeOrderItemSpec(string key, ChangeOrderItemSpecParamVModel param)
        {
            // OrderLogic returns false when the key matches no cart item; nothing is saved in that
            // case.
            if (!OrderLogic.ChangeOrderItemSpec(key, param)) throw new MessageException("购物车中没有该菜品");
            await SaveShopCartAsync();
        }

        /// <summary>
        /// 购物车中的套餐、一品多吃（按菜品组标识）换成编辑后的主菜与子菜，重算并保存购物车
        /// </summary>
        public async Task ChangeShopCartPackageInfo(string groupUniFlag, List<OrderItemData> items)
        {
            // An empty edit list is rejected before the cart is searched.
            if (items == null || items.Count == 0) throw new MessageException("编辑数据不能为空");
            if (!OrderLogic.ChangeShopCartPackageInfo(groupUniFlag, items)) throw new MessageException("购物车中没有该菜品");
            await SaveShopCartAsync();
        }

        #endregion

        #region 取消外带

        /// <summary>
        /// 选中的菜品（及其子菜、做法、加料）取消外带并保存；购物车菜品只保存购物车
        /// </summary>
        public static async Task CancelDishTakeout(ConsumptionService service, List<ShowOrderItemVModel> items)
        {
            // A null service, a null OrderLogic or an empty selection returns without saving
            // anything.
            if (service?.OrderLogic == null || items == null || items.Count == 0) return;
            // Recursion clears the flag on the item and on its sub-items at every depth.
            void Unmark(OrderItemData item)
            {
                item.IsTakeOut = 0;
                foreach (var sub in item.AllSubItems()) Unmark(sub);
            }
            foreach (var show in items) Unmark(show.FirstOriginItem);
            await service.SaveShopCartAsync();
            // The consumption is saved only when the selection includes already-ordered items. No
            // operation log is written here.
            if (items.Any(t => !t.IsShopCart))
            {
                var db = Db;
                var result = await db.UseTranAsync(async () => await ConsumptionDbMapper.SaveAsync(db, service.OrderLogic));
                if (!result.IsSuccess) throw new MessageException("取消外带失败：" + result.ErrorMessage);
            }
        }

        #endregion
    }
}
