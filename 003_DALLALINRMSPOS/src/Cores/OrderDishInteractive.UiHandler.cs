/*
 * Event handlers for dialogs and order actions on the order-dish screen. Each one runs its work
 * through Container, usually through Invoke or InvokeInLoadingWithLoadingTimer, and then calls
 * RefreshOrderDishes so the shown order matches Service.OrderLogic. Several handlers set the
 * shared isSuccess flag after that refresh. The two coupon handlers both go through
 * RefreshAmountWithData, which returns the _orderAmount field so the calling dialog can reload its
 * coupon list.
 */
using DALLALIN.RMS.BusinessLogicCommon.Commons;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Local;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.Snack;
using DALLALIN.RMS.POS.Services;
using SqlSugar;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive
{
    public async Task HandleOnFreeOrderSubmited(FreeOrderEventArgs ev)
    {
        // RefreshOrderDishes is also handed to Invoke as a second delegate, next to the main body.
        await Container.Invoke(async () =>
        {
            // The sold-out cache is refreshed and the dialog closed only after the event data has
            // synced.
            await ev.Sync();
            await RefreshDishSaleOutCacheData();
            ev.Close();
            await RefreshOrderDishes();
        }, RefreshOrderDishes);
    }
    #region 打包盒
    private async Task RemoveAllPackingBoxHandler()
    {
        await Service.RemoveAllShopCartPackingBox();

        await RefreshOrderDishes();
        isSuccess = true;
    }
    #endregion
    #region 整单改普通单 
    public async Task HandleOnSingleOrderItemChanged()
    {
        await Service.ClearShopCart();
        // After the cart is cleared, multi-select is switched off for single-property orders or
        // orders with no items; otherwise it keeps its current value.
        if (Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.Single)
        {

            IsMultipleSelectItem = false;
        }
        else if (Service.OrderLogic.OrderItems.IsNullOrEmpty())
        {
            IsMultipleSelectItem = false;
        }

        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
        isSuccess = true;
    }
    #endregion
    public async Task HandleOnOrlayDependencyServiceFeeChanged(PosHangOrderInfo o, TakeSnakHangOrderDialog dlg)
    {
        // The body runs only when the TakeSnakHangOrder power check returns true.
        if (await Container.RightVerifyPower(PosOperateType.TakeSnakHangOrder, 0,
                "您没有权限访问此资源,请联系管理员!"))
        {
            await this.Container.Invoke(() => {
                // Both fee plan ids are copied from the hang order before AllotToMainConsumption
                // runs, so they are already set when it is called.
                this.CurServicefeePlanId = o.MenuServiceFeeId;
                this.CurTimeServicefeePlanId = o.MenuTimeServiceFeeId;
                AllotToMainConsumption(o);
                    dlg.Close();
                    return Task.CompletedTask;
                });
        }
    }
    public async Task HandleOnFeeTimeStatusChanged(SqlSugarClient? conn)
    {
        // Every ServiceFee-type fee id on the order is paused at once, and then the table view is
        // told to refresh.
        await Service.ChangeTimeServiceFeeStatus(Service.OrderLogic.OrderFees.Where(u=>u.FeeType == OrderFeeType.ServiceFee).Select(u=>u.Id).ToList(),ServiceFeeTimeStatus.暂停按时间计费);
        LocalData.LocalMessage.SendTableRefreshMsg();
    }
    #region 优惠券    
    public async Task HandleOnCouponItemUsed(List<UseCouponParamVModel> coupons, UseCouponDialog sender)
    {
        await this.Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await HandleOnCouponItemUsedConnSql();
            // The dialog is reset from the Coupons list of the recalculated result, not from the
            // coupons passed in.
            var consumptionLogic = await RefreshAmountWithData(coupons.Select(u => (BaseCouponVModel) u).ToList());
            sender.ResetDataSource(consumptionLogic.Coupons.Select(u => (BaseCouponVModel) u).ToList());
        });
    }

    public async Task<ConsumptionLogic> RefreshAmountWithData(
        List<BaseCouponVModel> coupons
    )
    {
        var result = await this.Container.InvokeInLoadingWithLoadingTimer(
            async () =>
            {
                await RefreshOrderDishes();
                // _orderAmount is read only after RefreshOrderDishes has been awaited.
                var consumptionLogic = _orderAmount;
                this.StateHasChanged();
                this.Container.Local_Message?.Use_Single_Coupon_StateType_Change(coupons);
                return consumptionLogic;
            }
        );
        return result;
    }
        
    public async Task HandleOnCouponUsedSingle(UseCouponParamVModel coupon, UseSingleCouponDialog sender)
    {
        await this.Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await HandleOnSingleCouponItemUsedConnSql();
            var consumptionLogic = await RefreshAmountWithData([(BaseCouponVModel) coupon]);
            // The result must contain at least one coupon, because First throws on an empty list.
            sender.ResetDataSource((BaseCouponVModel) consumptionLogic.Coupons.First());
        });
                        
    }
    #endregion
    public async Task RefreshSnackAssistData()
    {
        // When Service is null, a completed task is awaited, so the dish list is still refreshed.
        await (Service?.Refresh(false) ?? Task.CompletedTask);
        await RefreshOrderDishes();
    }

    #region 人工逐项折扣
    public async Task OnManualItemDiscountEvent(ManualItemDiscountEventArgs ev)
    {
        await Container.Invoke(async () =>
        {
            await ev.Sync();
            await RefreshOrderDishes();
        });
    }

    #endregion
}
