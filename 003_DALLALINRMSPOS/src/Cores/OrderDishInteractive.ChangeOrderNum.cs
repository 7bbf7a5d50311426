/*
 * Sets a cart line to a new quantity by sending the difference. ItemNum 2 with input 3.5 sends
 * +1.5, and a smaller input sends a negative change.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 修改购物车菜品数量（快餐点餐页调用；OrderDishInteractive.ItemDiscountAndQuantity.cs 中的同名方法不参与编译）
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 把购物车菜品的数量改为输入的数量（如电子秤称重变化时），保存后刷新已点菜品
    /// </summary>
    public async Task ChangeOrderNum(ShowOrderItemVModel dish, decimal inputNum)
    {
        await this.Service.ChangeShopCartItemNum(dish.Id, inputNum - dish.ItemNum);
        await this.RefreshOrderDishes();
    }
}
