/*
 * Decides the caption and enabled state of each dine-in and snack ordering-page button from a
 * context that holds the order logic, the selected rows and all rows. Both entry methods start
 * from the supplied name with the button disabled. They then switch on the function type and
 * combine per-row checks such as IsValid, IsOrdered and CanReturnDish. The Set…Display helpers may
 * also replace the caption with the cancel form of the action. Single-row actions use single,
 * which is set only when exactly one row is selected.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz;

/// <summary>
/// 点菜页功能按钮：按订单与选中菜品得出按钮文字与是否可用（单菜操作要求只选中一个菜品）
/// </summary>
public static partial class BusinessHelper
{
    /// <summary>
    /// 正餐点菜页功能按钮的显示
    /// </summary>
    /// <param name="funcType">功能</param>
    /// <param name="name">默认文字</param>
    /// <param name="context">判断依据</param>
    public static OrderDishFuncDisplayInfo GetOrderDishFuncDisplay(RestaurantOrderDishFuncType funcType, string name, OrderDishFuncDisplayContext context)
    {
        // A null context is accepted: the lists default to empty and logic stays null.
        var logic = context?.OrderLogic;
        var selected = context?.SelectedItems ?? new List<ShowOrderItemVModel>();
        var all = context?.AllItems ?? new List<ShowOrderItemVModel>();
        // single is null when zero or several rows are selected, and every check that requires
        // single then fails.
        var single = selected.Count == 1 ? selected[0] : null;
        var display = new OrderDishFuncDisplayInfo { Name = name, Enabled = false };
        // Without order logic, only CloseOrderPage is enabled.
        if (logic == null)
        {
            display.Enabled = funcType == RestaurantOrderDishFuncType.CloseOrderPage;
            return display;
        }

        // Function types that are not listed keep Enabled false.
        switch (funcType)
        {
            case RestaurantOrderDishFuncType.None:
                break;
            case RestaurantOrderDishFuncType.CloseOrderPage:
            case RestaurantOrderDishFuncType.PreviewOrderInfo:
            case RestaurantOrderDishFuncType.PrepareAmount:
            case RestaurantOrderDishFuncType.ShareTableOrder:
            case RestaurantOrderDishFuncType.Deposit:
            case RestaurantOrderDishFuncType.OperationLog:
            case RestaurantOrderDishFuncType.OrderRemark:
            case RestaurantOrderDishFuncType.SetOrderFee:
            case RestaurantOrderDishFuncType.LockOrder:
            case RestaurantOrderDishFuncType.MulDishOrder:
            case RestaurantOrderDishFuncType.OrderPageFreeRange:
            case RestaurantOrderDishFuncType.功能顺序:
            case RestaurantOrderDishFuncType.RestaurantOrderFuncCustomClosed:
                // Once order logic exists, these are enabled whatever is selected.
                display.Enabled = true;
                break;
            case RestaurantOrderDishFuncType.CancelOrder:
                // Cancelling requires no payment on the order and no row for which IsOrdered
                // holds.
                display.Enabled = !logic.ExistsPay && !all.Any(IsOrdered);
                break;
            case RestaurantOrderDishFuncType.SetFeedingAndCooking:
            case RestaurantOrderDishFuncType.ChangeDishRemarks:
            case RestaurantOrderDishFuncType.CopyDish:
                display.Enabled = IsValid(single);
                break;
            case RestaurantOrderDishFuncType.DeleteDish:
            case RestaurantOrderDishFuncType.DishWaitCall:
                // Every selected row must be a cart row (IsShopCart), so a single non-cart row in
                // the selection disables the button.
                display.Enabled = selected.Count > 0 && selected.All(t => t?.Item != null && t.Item.IsShopCart);
                break;
            case RestaurantOrderDishFuncType.ChangeDishDiscount:
                display.Enabled = single != null && CanManualDiscountDish(single, logic);
                break;
            case RestaurantOrderDishFuncType.SetDishTakeout:
                // The caption may change to the cancel-takeout form; see SetTakeoutDisplay.
                SetTakeoutDisplay(display, selected);
                break;
            case RestaurantOrderDishFuncType.PrintAmountBill:
            case RestaurantOrderDishFuncType.ReminderOrder:
                // Enabled when at least one row passes both IsValid and IsOrdered.
                display.Enabled = all.Any(t => IsValid(t) && IsOrdered(t));
                break;
            case RestaurantOrderDishFuncType.SplitOrderDish:
                display.Enabled = single != null && CanSplitDish(logic, single);
                break;
            case RestaurantOrderDishFuncType.SetDishOrderGroup:
            case RestaurantOrderDishFuncType.AddIsUrgentItem:
                display.Enabled = selected.Count > 0 && selected.All(IsValid);
                break;
            case RestaurantOrderDishFuncType.BatchCallUp:
                // Batch call-up uses CanWaitCallDish over all rows, while BatchCallUpDishItem
                // below uses CanCallUpDish.
                display.Enabled = all.Any(CanWaitCallDish);
                break;
            case RestaurantOrderDishFuncType.BatchCallUpDishItem:
                display.Enabled = all.Any(CanCallUpDish);
                break;
            case RestaurantOrderDishFuncType.ChangeDishPrice:
                display.Enabled = single != null && CanChangePriceDish(single);
                break;
            case RestaurantOrderDishFuncType.ChangeDishSpec:
                display.Enabled = HasMultipleSpecs(single, context);
                break;
            case RestaurantOrderDishFuncType.GiveDishOrCancelGive:
                // The caption may change to the cancel-gift form; see SetGiftDisplay.
                SetGiftDisplay(display, single, "取消赠送");
                break;
            case RestaurantOrderDishFuncType.CallUpDishItem:
                display.Enabled = selected.Count > 0 && selected.All(CanCallUpDish);
                break;
            case RestaurantOrderDishFuncType.ReminderDishItem:
            case RestaurantOrderDishFuncType.DishCross:
                // One case serves two buttons: DishCross checks CanCrossDish for each row, while
                // ReminderDishItem needs each row to be valid and ordered.
                display.Enabled = selected.Count > 0 && selected.All(t => funcType == RestaurantOrderDishFuncType.DishCross ? CanCrossDish(t) : IsValid(t) && IsOrdered(t));
                break;
            case RestaurantOrderDishFuncType.ReturnDish:
                SetReturnDisplay(display, single);
                break;
            case RestaurantOrderDishFuncType.ChangeDishOrder:
                // Changing the dish order uses the same test as returning a dish.
                display.Enabled = single != null && CanReturnDish(single);
                break;
            case RestaurantOrderDishFuncType.RepeatOrder:
                display.Enabled = all.Any(IsValid);
                break;
            case RestaurantOrderDishFuncType.PartOrderDish:
                // Partial ordering needs at least one cart row anywhere in the order.
                display.Enabled = all.Any(t => t?.Item != null && t.Item.IsShopCart);
                break;
        }
        return display;
    }

    /// <summary>
    /// 快餐点菜页功能按钮的显示
    /// </summary>
    /// <param name="funcType">功能</param>
    /// <param name="name">默认文字</param>
    /// <param name="context">判断依据</param>
    public static OrderDishFuncDisplayInfo GetSnackOrderDishFuncDisplay(SnackOrderDishFuncType funcType, string name, OrderDishFuncDisplayContext context)
    {
        var logic = context?.OrderLogic;
        var selected = context?.SelectedItems ?? new List<ShowOrderItemVModel>();
        var all = context?.AllItems ?? new List<ShowOrderItemVModel>();
        var single = selected.Count == 1 ? selected[0] : null;
        var display = new OrderDishFuncDisplayInfo { Name = name, Enabled = false };
        // Unlike the dine-in page, a missing order logic disables every snack button.
        if (logic == null)
        {
            return display;
        }

        // From here on, context is not null, because logic came from it, so its members are read
        // directly.
        switch (funcType)
        {
            case SnackOrderDishFuncType.None:
            case SnackOrderDishFuncType.未用_占位容错:
                break;
            case SnackOrderDishFuncType.TogleMultiSelect:
            case SnackOrderDishFuncType.OrderRemark:
            case SnackOrderDishFuncType.PrepareAmount:
            case SnackOrderDishFuncType.OrderMutilDish:
            case SnackOrderDishFuncType.SnackOrderFuncCustomClosed:
            // 挂单：购物车有菜品时挂单，购物车为空时取单（没有挂单时提示无法挂单）
            case SnackOrderDishFuncType.HangBill:
                // The hang-bill button is always enabled; whether it hangs or retrieves a bill
                // depends on the cart.
                display.Enabled = true;
                break;
            case SnackOrderDishFuncType.Delete:
                display.Enabled = selected.Count > 0 && selected.All(t => t?.Item != null && t.Item.IsShopCart);
                break;
            case SnackOrderDishFuncType.Return:
                SetReturnDisplay(display, single);
                break;
            case SnackOrderDishFuncType.ChangeSpec:
                display.Enabled = HasMultipleSpecs(single, context);
                break;
            case SnackOrderDishFuncType.FeedingAndCooking:
                // The button is also off when the context marks the cooking container as fixed.
                display.Enabled = !context.IsFixedCookingContainter && IsValid(single);
                break;
            case SnackOrderDishFuncType.ItemRemark:
                display.Enabled = IsValid(single);
                break;
            case SnackOrderDishFuncType.ChangeItemPrice:
                display.Enabled = single != null && CanChangePriceDish(single);
                break;
            case SnackOrderDishFuncType.SetItemTakeOut:
                SetTakeoutDisplay(display, selected);
                break;
            case SnackOrderDishFuncType.ItemDiscountOrReduce:
                display.Enabled = single != null && CanManualDiscountDish(single, logic);
                break;
            case SnackOrderDishFuncType.JustGift:
                SetGiftDisplay(display, single, "取消赠送");
                break;
            case SnackOrderDishFuncType.SplitOrderItem:
                display.Enabled = single != null && CanSplitDish(logic, single);
                break;
            case SnackOrderDishFuncType.CommissionStaff:
                // The context must report commission staff, and every selected row must pass
                // CanCommission.
                display.Enabled = context.HasCommissionStaff && selected.Count > 0 && selected.All(CanCommission);
                break;
            case SnackOrderDishFuncType.IsUrgent:
                display.Enabled = selected.Count > 0 && selected.All(IsValid);
                break;
        }
        return display;
    }

    /// <summary>
    /// 换规格：只选中一个未退的菜品且该菜品有多个规格
    /// </summary>
    private static bool HasMultipleSpecs(ShowOrderItemVModel item, OrderDishFuncDisplayContext context)
    {
        // Package child rows never offer a spec change, and a missing HasMultipleSpecsFunc
        // disables it.
        return IsValid(item) && !IsPackageChild(item) && context.HasMultipleSpecsFunc != null && context.HasMultipleSpecsFunc(item.Item.ItemId);
    }

    /// <summary>
    /// 打包/取消打包：选中的菜品都已打包时为取消打包
    /// </summary>
    private static void SetTakeoutDisplay(OrderDishFuncDisplayInfo display, List<ShowOrderItemVModel> selected)
    {
        display.Enabled = selected.Count > 0 && selected.All(IsValid);
        // The caption becomes the cancel form only when all selected rows have IsTakeOut 1. A
        // mixed selection keeps the default name.
        if (display.Enabled && selected.All(t => t.Item.IsTakeOut == 1))
        {
            display.Name = "取消打包";
        }
    }

    /// <summary>
    /// 赠送/取消赠送：选中的是赠送菜品时为取消赠送
    /// </summary>
    private static void SetGiftDisplay(OrderDishFuncDisplayInfo display, ShowOrderItemVModel item, string cancelName)
    {
        // A valid row with a nonzero FreeType is already a gift. The button then becomes the
        // cancel action and is always enabled; otherwise CanGiftDish decides and the default name
        // stays.
        if (IsValid(item) && item.Item.FreeType != 0)
        {
            display.Name = cancelName;
            display.Enabled = true;
            return;
        }
        display.Enabled = item != null && CanGiftDish(item);
    }

    /// <summary>
    /// 退菜/取消退菜：选中的是已退菜品时为取消退菜
    /// </summary>
    private static void SetReturnDisplay(OrderDishFuncDisplayInfo display, ShowOrderItemVModel item)
    {
        // A row with IsReturn 1 switches to the cancel-return caption, and CanCancelReturnDish
        // decides whether it is enabled. This branch reads item.Item directly instead of going
        // through IsValid.
        if (item?.Item != null && item.Item.IsReturn == 1)
        {
            display.Name = "取消退菜";
            display.Enabled = CanCancelReturnDish(item);
            return;
        }
        display.Enabled = item != null && CanReturnDish(item);
    }
}
