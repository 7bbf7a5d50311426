/*
 * Order-level POS actions that call Service for the backend change and then reload the order with
 * RefreshOrderDishes, so the screen matches the updated order. Cancelling the whole-order
 * discount, locking and unlocking set isSuccess. Locking and unlocking also broadcast a
 * table-refresh message so other table views reload. UpdateService mirrors the current order and
 * selected dish onto the second screen, then clears the busy flag.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 取消全单折扣
    /// </summary>
    /// <returns></returns>
    public async Task CancelWholeOrderDiscount()
    {
        await Service.CancelWholeOrderManualDiscount();
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 打印结算清单
    /// </summary>
    /// <returns></returns>
    public async Task PrintWholeOrderDiscount()
    {
        await Service.PrintPrepareAmountBill();
        await Container.AlertDialog.ShowInfoMessage("打印成功");
        await RefreshOrderDishes();
    }

    /// <summary>
    /// Logs the card in as a charge member, then fetches that member's coupons only when the card
    /// reports more than zero. A null coupon result leaves the saved coupons unchanged. Returns
    /// Service.OrderLogic read after the refresh.
    /// </summary>
    private async Task<ConsumptionLogic> MemberLogin(CardDetailVModel card)
    {
        //先用充值的会员登录
        await Service.MemberLogin(card, MemberLoginType.Charge);

        //登录成功后，查询并更新该会员的优惠券信息
        if (card.CouponCount > 0)
        {
            var query = new CouponApi();
            var result = await query.QueryCouponList(card.MemberId);
            if (result is not null)
                await Service.SaveCoupons(result);
        }

        //等待调用接口后再更新，会员卡数据的UI
        await RefreshOrderDishes();
        // Called after the refresh so the container redraws with the post-login member and coupon
        // data.
        DishInteractive.ContainerStateHasChanged();
        return Service.OrderLogic;
    }

    public async Task LockTable()
    {
        await Service.LockOrder(new LockOrderParamVModel
        {
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName
        });
        await RefreshOrderDishes();
        isSuccess = true;
        await Container.AlertDialog.ShowInfoMessage("锁台成功");
        // Sent only after the local refresh, so other views reload the table once it is already
        // locked.
        LocalData.LocalMessage.SendTableRefreshMsg();
    }

    public async Task UnLockTable()
    {
        await Service.UnLockOrder();
        await RefreshOrderDishes();
        isSuccess = true;
        await Container.AlertDialog.ShowInfoMessage("解锁成功");
        LocalData.LocalMessage.SendTableRefreshMsg();
    }

    public async Task UpdateService()
    {
        //已开台的才更新二屏
        if (Service?.OrderLogic is null || DishInteractive.ContainerPageType > 1)
        {
            // Null AmountLogic and SelectedDish clear the second screen: no open order, or a
            // container page type above 1.
            UIHelper.SendSecondScreenMsg(new SecondScreenMsgData() { AmountLogic = null, SelectedDish = null });
        }
        else if (Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.QuickSelfService)
        {
            // A quick self-service order with no items clears the screen, like having no open
            // order.
            if (Service.OrderLogic.OrderItems.Count == 0)
            {
                UIHelper.SendSecondScreenMsg(new SecondScreenMsgData() { AmountLogic = null, SelectedDish = null });
            }
            else
            {
                UIHelper.SendSecondScreenMsg(new SecondScreenMsgData()
                {
                    AmountLogic = Service?.OrderLogic,
                    SelectedDish = this.SelectedItem
                });
            }
        }
        else
        {
            UIHelper.SendSecondScreenMsg(new SecondScreenMsgData()
            {
                AmountLogic = Service?.OrderLogic,
                SelectedDish = this.SelectedItem
            });
        }

        // Cleared on every branch. SetOrCancelMultiSelect is called only while multiple selection
        // is on.
        IsExecuteFuncBusinessing = false;
        if (IsMultipleSelectItem)
            await SetOrCancelMultiSelect();
    }

}
