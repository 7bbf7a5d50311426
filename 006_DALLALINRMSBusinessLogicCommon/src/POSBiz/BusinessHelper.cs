/*
 * Decides which order-page actions the selected dish allows. Each action is a pure predicate over
 * the item's flags and, for some actions, the order's consumption state. The helpers IsValid (not
 * returned) and IsOrdered (out of the shopping cart) both give false for a null item or a null
 * Item, so passing null disables every action. Each predicate chains these checks with &&, so a
 * later check that reads item.Item only runs after a null guard.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz;

/// <summary>
/// 点单页对所选菜品可执行哪些操作的判断（未选或多选时传 null，均为不可执行）
/// </summary>
public static partial class BusinessHelper
{
    /// <summary>
    /// An item with IsShopCart true is still in the cart and not yet ordered.
    /// </summary>
    private static bool IsOrdered(ShowOrderItemVModel item) => item?.Item != null && !item.Item.IsShopCart;

    /// <summary>
    /// Only IsReturn equal to 0 is valid, so any nonzero return flag blocks every action that
    /// requires IsValid.
    /// </summary>
    private static bool IsValid(ShowOrderItemVModel item) => item?.Item != null && item.Item.IsReturn == 0;

    /// <summary>
    /// 包含在套餐里的子菜（package_flag=2）不能单独改价、赠送、折扣
    /// </summary>
    private static bool IsPackageChild(ShowOrderItemVModel item) => item.Item.PackageFlag == OrderDishPackageFlag.PackageItem;

    /// <summary>
    /// 称重：未退的待称重菜品
    /// </summary>
    public static bool CanEditWeight(ShowOrderItemVModel item) => IsValid(item) && item.Item.ConfirmWeightStatus == OrderDishConfirmWeightType.WaitConfirm;

    /// <summary>
    /// 退菜：已下单且未退的菜品
    /// </summary>
    public static bool CanReturnDish(ShowOrderItemVModel item) => IsValid(item) && IsOrdered(item);

    /// <summary>
    /// 取消退菜：已退的菜品
    /// </summary>
    public static bool CanCancelReturnDish(ShowOrderItemVModel item) => IsOrdered(item) && item.Item.IsReturn == 1;

    /// <summary>
    /// 划菜：已下单、未退、未划的菜品
    /// </summary>
    public static bool CanCrossDish(ShowOrderItemVModel item) => IsValid(item) && IsOrdered(item) && item.Item.IsCrossed == 0;

    /// <summary>
    /// 单品折扣减免：未退、未赠送、不是套餐子菜，且订单未结账
    /// </summary>
    public static bool CanManualDiscountDish(ShowOrderItemVModel item, ConsumptionLogic logic)
    {
        // IsValid runs first, so IsPackageChild reads item.Item only after the null guard.
        // FreeType must be 0, which excludes dishes already gifted. A null logic or Consumption
        // also denies the action.
        return IsValid(item) && item.Item.FreeType == 0 && !IsPackageChild(item)
            && logic?.Consumption != null && logic.Consumption.ConsumptionStatus != DiningOrderStatus.ClearPaid;
    }

    /// <summary>
    /// 拆分菜品：已下单、未退、数量大于 1 的菜品
    /// </summary>
    public static bool CanSplitDish(ConsumptionLogic logic, ShowOrderItemVModel item) => logic != null && IsValid(item) && IsOrdered(item) && item.Item.ItemNum > 1;

    /// <summary>
    /// 改价：未退、未赠送、不是套餐子菜
    /// </summary>
    public static bool CanChangePriceDish(ShowOrderItemVModel item) => IsValid(item) && item.Item.FreeType == 0 && !IsPackageChild(item);

    /// <summary>
    /// 转菜：已下单、未退，且订单未结账
    /// </summary>
    public static bool CanMoveDish(ConsumptionLogic logic, ShowOrderItemVModel item)
    {
        // Same order check as the manual discount, without the gift and package tests. A ClearPaid
        // order blocks the move, and so does a null logic or Consumption.
        return IsValid(item) && IsOrdered(item) && logic?.Consumption != null && logic.Consumption.ConsumptionStatus != DiningOrderStatus.ClearPaid;
    }

    /// <summary>
    /// 设置提成员工：未退的菜品
    /// </summary>
    public static bool CanCommission(ShowOrderItemVModel item) => IsValid(item);

    /// <summary>
    /// 补打厨房单：已下单、未退的菜品
    /// </summary>
    public static bool CanPrintItemKitchen(ShowOrderItemVModel item) => IsValid(item) && IsOrdered(item);

    /// <summary>
    /// 赠菜：未退、未赠送、不是套餐子菜
    /// </summary>
    public static bool CanGiftDish(ShowOrderItemVModel item) => IsValid(item) && item.Item.FreeType == 0 && !IsPackageChild(item);

    /// <summary>
    /// 起菜：已下单、未退、未起菜的菜品
    /// </summary>
    public static bool CanCallUpDish(ShowOrderItemVModel item) => IsValid(item) && IsOrdered(item) && item.Item.IsCallUp != 2;

    /// <summary>
    /// 等叫：未退、未起菜的菜品（购物车中或已下单）
    /// </summary>
    public static bool CanWaitCallDish(ShowOrderItemVModel item) => IsValid(item) && item.Item.IsCallUp != 2;
}
