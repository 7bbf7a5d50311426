/*
 * Works out which ordered dishes an operation should act on, and handles dish clicks in the
 * ordering area. A click either orders the dish or orders it and then makes it a gift. It also
 * decides which dialog host shows the add-on and method picker. The items and item properties
 * check the selection again on every read, so any access can prompt when nothing is selected. A
 * gift click waits for the normal ordering path to finish and then runs the gift operation on
 * whatever is selected afterwards.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 选中的已点菜品；点菜区菜品点击：点菜、加赠菜；加料做法弹窗的显示方式
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 选中的已点菜品

    /// <summary>
    /// 要操作的已点菜品：多选模式下为全部选中项，否则为当前选中的一项（没有选中时提示选择）
    /// </summary>
    private List<ShowOrderItemVModel> items => IsMultipleSelectItem
        ? CheckIsEmptyMulptileSelectedItem()
        : new List<ShowOrderItemVModel> { CheckIsEmptySelectedDish() };

    /// <summary>
    /// 当前选中的已点菜品（没有选中时提示选择）
    /// </summary>
    private ShowOrderItemVModel item => CheckIsEmptySelectedDish();

    #endregion

    #region 点餐相关

    /// <summary>
    /// 点击菜品：按点击的数量点菜并加入购物车
    /// </summary>
    private Task OnDishClick(DishClickEventData data)
    {
        // The clicked quantity is passed through unchanged, with false as the third argument.
        return OrderGroupPackageDish(data.Dish, data.Num, false);
    }

    /// <summary>
    /// 点击赠菜：先点菜加入购物车（加入的菜品为选中项），再对选中的菜品执行赠送
    /// </summary>
    private async Task OnAddGiftDishClick(DishClickEventData data)
    {
        await OnDishClick(data);
        await ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ItemGiftAndCancelGift });
    }

    /// <summary>
    /// 页面注册了点餐区自己的对话框时，加料做法在点餐区的对话框中打开；否则用公共弹窗
    /// </summary>
    private bool IsUseV2RequestSelectDialog()
    {
        // When no queue dialog is registered, or it is registered but empty, this returns false
        // and the shared popup is used.
        return _queueDialog != null && !_queueDialog.IsEmpty;
    }

    #endregion
}
