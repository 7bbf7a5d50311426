/*
 * Lets the order-dish screen reprice items, set timed items, and add or remove promotion
 * activities on the current consumption. Each flow first opens a dialog or runs a check, then
 * calls Service to change the order, then calls RefreshOrderDishes so the shown dishes match the
 * new order state. The pricing and timed-item flows do nothing when PosCaches.Consumption is null.
 * The activity flows wrap the Service call in Container's loading timer and return
 * Service.OrderLogic to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.OrderDish.Dialogs;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 订单项定价
    /// </summary>
    public async Task UpdateOrderItemPrice()
    {
        if (PosCaches.Consumption is null)
            return;
        var result = await DialogContainer.RenderSharePager<OrderDishPriceConfirmDialog, OrderDishPriceConfirmDialogResult>(new DialogCompOption()
        {
            Title = "订单项定价",
            ComponentParamters = new Dictionary<string, dynamic?>()
            {
                { nameof(OrderDishPriceConfirmDialog.Consumption) , PosCaches.Consumption},
            }
        });
        // A null result means the dialog produced nothing, so no price change or refresh happens.
        if (result is null) return;
        //重新处理批量修改原价的逻辑
        if (result.ChangePriceItemKeys.Count > 0)
        {
            var shopCartItems = Service.OrderLogic.GetShopCartVModel().Items;
            var dishes = Service.OrderLogic.GetDishDetailModels();
            //这里可以批量修改菜品/规格原价
            var cacheMap = new Dictionary<string, decimal>();
            foreach (var itemKey in result.ChangePriceItemKeys)
            {
                //菜品唯一标记对应的OrderItem
                var item = shopCartItems.FirstOrDefault(bs => bs.Id == itemKey);
                //菜品原价信息
                var dish = dishes.FirstOrDefault(bs => bs.Dish.DishId == item!.FirstOriginItem.ItemId);
                // A key is left out of the map when its dish or spec is not found, so that item's
                // price is not changed.
                if (dish is not null)
                {
                    var spec = dish.Specs.FirstOrDefault(bs => bs.SpecId == item!.FirstOriginItem.SpecId);
                    if (spec is not null)
                    {
                        cacheMap[itemKey] = spec.OriginPrice;
                    }
                }
            }
            // Only the keys that were found are sent, and Service applies those origin prices in
            // one call.
            await Service.AutoChangeOriginalItemPrice(cacheMap);
        }
        // The dish list is refreshed after any confirmed dialog, even when no keys were selected
        // for a price change.
        await RefreshOrderDishes();
    }

    public async Task UpdateSignatureItems()
    {
        if (PosCaches.Consumption is null)
            return;
        var result = await DialogContainer.RenderSharePager<OrderDishSignatureItemsDialog, OrderDishSignatureItemsDialogResult>(new DialogCompOption()
        {
            Title = "设置订单时点项目",
            ComponentParamters = new Dictionary<string, dynamic?>()
            {
            }
        });
        // The list is refreshed only when the dialog reports success.
        if (result is null || !result.IsSuccess) return;
        await RefreshOrderDishes();
    }

    public async Task<ConsumptionLogic?> AddOrderActivity(long activityId, MemberEquitiesCardVModel? equitiesCard)
    {
        var activity = Service.OrderLogic.GetActivityById(activityId);
        if (activity is null)
        {
            await Container.AlertDialog.ShowErrorMessage("促销活动不存在！");
            return null;
        }
        //检查活动是否冲突
        List<string>? cConfilcts = equitiesCard is not null ? Service.OrderLogic.CheckPromoActivityPromoConflict(activityId, equitiesCard) :
            Service.OrderLogic.CheckPromoActivityPromoConflict(activityId);
        // When conflicts exist, the user must answer Yes before the activity is applied. Any other
        // answer returns the order logic unchanged and skips the refresh.
        if (!cConfilcts.IsNullOrEmpty())
        {
            var result = await Container.AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(options: new DialogCompOption()
            {
                Title = "提醒",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, dynamic?>()
                {
                    {nameof(OrderPromoConflictMsgDialog.CurrentPromoCode), activity.PromoCode},
                    {nameof(OrderPromoConflictMsgDialog.ConflictPromos), cConfilcts}
                }
            });
            if (result != DialogResult.Yes)
                return Service.OrderLogic;
        }
        ConsumptionLogic? logic = await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The card overload is used when a member equities card is given, the same way the
            // conflict check chose its overload.
            if (equitiesCard is not null)
            {
                await Service.ManualUsePromoActivity(activityId, equitiesCard);
            }
            else
            {
                await Service.ManualUsePromoActivity(activityId);
            }
            return Service.OrderLogic;
        });
        await RefreshOrderDishes();
        // The refresh updates the order dishes, and this call re-renders the dish container so the
        // change shows on screen.
        DishInteractive.ContainerStateHasChanged();
        return logic;
    }

    public async Task<ConsumptionLogic?> RemoveOrderActivity(long activityId)
    {
        var result = await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await Service.ManualCancelPromoActivity(activityId);
            await RefreshOrderDishes();
            Container.StateHasChanged();
            return Service.OrderLogic;
        });
        // The success message depends only on a non-null result from the loading wrapper.
        if (result is not null)
            await Container.AlertDialog.ShowSuccessMessage("操作成功！");
        return result;
    }
}
