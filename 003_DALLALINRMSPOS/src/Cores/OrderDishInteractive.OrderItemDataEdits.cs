/*
 * Edits items in the open POS order: quantity changes, clearing a promotion's discounted dishes,
 * adding or changing cooking/feeding services, cancelling package details, manual price changes
 * and kitchen-state moves. Each method hands the actual change to Service, then calls
 * RefreshOrderDishes and, in most methods, RefreshDishSaleOutCacheData(false) so the shown list
 * and sold-out data follow Service.OrderLogic. Several also call
 * DishInteractive.ContainerStateHasChanged to redraw the container. Failed checks show a message
 * through Container.AlertDialog and return null or default instead of throwing, and the refreshes
 * run only after the awaited service call has finished.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.HttpComparison.Response;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.SimpleExtras;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 菜品交互逻辑
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// 加减商品
    /// </summary>
    /// <param name="dish"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    public async Task ConfigurationOrderDishNumOrPriceAsync(ShowOrderItemVModel dish, decimal num)
    {
        // The deep clone is a scratch copy used only for the sold-out checks below; it is never
        // passed to Service, so setting its counts leaves the shown dish untouched.
        var data = ObjectCopyUtil.DeepCloneByEmit(dish);
        var oldNum = data.FirstOriginItem.ItemNum;
        // The requested count is per portion and is scaled by OriginCount, e.g. num 3 with
        // OriginCount 2 gives ItemNum 6 for the sold-out check.
        data.Item.ItemNum = num * (decimal)dish.OriginCount;

        CheckDishSaleOutCacheAddNum(data.Item);

        // For a package each child is scaled by its own MultipleNum as well, e.g. num 2,
        // MultipleNum 3, OriginCount 1 gives 6, and every child is checked against the sold-out
        // cache.
        if (dish.Item.PackageFlag == OrderDishPackageFlag.Package)
            data.FirstOriginItem.PackageChildItems.ForEach(x => { x.ItemNum = num * x.MultipleNum * (decimal)dish.OriginCount; CheckDishSaleOutCacheAddNum(x); });

        // Service receives a difference, not an absolute count: oldNum 2 and num 5 sends +3, and
        // lowering to 1 sends -1.
        await Service.ChangeShopCartItemNum(dish.Id, num - oldNum);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
    }

    /// <summary>
    /// 根据促销活动id清除优惠菜品
    /// </summary>
    /// <param name="activityId"></param>
    /// <returns></returns>
    public async Task<ConsumptionLogic> ClearPromotionalOfferDishsByActivityId(long activityId)
    {
        // An unknown activity id stops here with an error and a null result, before the cart is
        // touched.
        if (Service.OrderLogic.GetActivityById(activityId) is null)
        {
            await Container.AlertDialog.ShowErrorMessage("促销活动不存在！");
            return null;
        }
        // Clears under the loading indicator and hands back Service.OrderLogic as it stands after
        // the clear, which is also what the caller receives.
        var result = await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await Service.ClearPromoByActivityId(activityId);
            return Service.OrderLogic;
        });
        await RefreshOrderDishes();
        DishInteractive.ContainerStateHasChanged();
        return result;
    }

    /// <summary>
    /// 添加服务
    /// </summary>
    /// <param name="item"></param>
    /// <param name="orderRequests"></param>
    /// <returns></returns>
    public async Task<OrderItemData> AddOrderItemCookingOrFeeding(OrderItemData item, List<OrderItemData> orderRequests)
    {
        // The required request types come from the dish id plus its cooking mapping list;
        // GetValueOrDefault yields the default value when the dish has no mapping entry.
        var types = OrderDishHelper.GetDishMustRequestTypes(item.ItemId, CookingMappingDishIdList.GetValueOrDefault(item.ItemId));
        var result = await Service.AddOrderItemCookingOrFeeding(item.GroupUniFlag, orderRequests, types);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
        DishInteractive.ContainerStateHasChanged();
        // Returns only the first item of the service result, or null when the result is null or
        // empty.
        return result?.FirstOrDefault();
    }

    /// <summary>
    /// 修改服务
    /// </summary>
    /// <param name="item"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public async Task<OrderItemData> ChangeOrderItemFeedingNum(OrderItemData item, (OrderItemData Item, int Num) data)
    {
        var types = OrderDishHelper.GetDishMustRequestTypes(item.ItemId, CookingMappingDishIdList.GetValueOrDefault(item.ItemId));
        // The parent is identified by its GroupUniFlag and the service row by the tuple item's
        // GroupUniFlag, with the tuple's Num as the new count.
        var result = await Service.ChangeOrderItemFeedingNum(item.GroupUniFlag, data.Item.GroupUniFlag, data.Num, types);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
        DishInteractive.ContainerStateHasChanged();
        return result.FirstOrDefault();
    }
    /// <summary>
    /// 取消套餐详情
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public async Task CancelPackageDetail(OrderItemData item)
    {
        // Collects every order request tied to this group; if any exist the message forbids
        // cancelling, so the group is removed only when none remain.
        var groupUniKeys = new List<string>() { item.GroupUniFlag };
        var (orderRequests, _) = Service.OrderLogic.GetItemOrderRequestsAndDinings(null, x => groupUniKeys.Contains(x.GroupUniFlag));
        if (orderRequests.Count > 0)
        {
            await Container.AlertDialog.ShowErrorMessage("菜品存在菜谱服务、附属菜品、主菜配对，不允许取消！");
            return;
        }
        await Service.RemoveOrderGroupItem(item);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
    }

    /// <summary>
    /// 手动更改菜品金额
    /// </summary>
    /// <param name="item"></param>
    /// <param name="price"></param>
    /// <param name="priceType"></param>
    /// <returns></returns>
    public async Task<OrderItemData> ManualUpdateDishPriceById(OrderItemData item, decimal price, OrderDishPriceType priceType)
    {
        // Items are matched by GroupUniFlag and only the first match is used for both paths; an
        // empty match returns default without any message.
        var (dishes, _) = Service.OrderLogic.GetItemsRange(x => x.GroupUniFlag == item.GroupUniFlag);
        if (dishes.Count == 0) return default;

        // A package main item needs its child price data, so the package definition is loaded
        // fresh by ItemId rather than taken from the cart.
        if (dishes[0].IsPackageMainItem)
        {
            var itemData = new OrderItemData();
            await itemData.FillByTable(item.ItemId);
            if (itemData.PackageChilds.Count == 0)
            {
                await Container.AlertDialog.ShowErrorMessage("没有找到套餐包含的价格信息！");
                return default;
            }
            var (data, response) = await Container.InvokeInLoadingWithLoadingTimer(() => Service.ManualUpdateDishPackagePriceById(dishes[0], itemData.PackageChilds, price, priceType));
            if (data == null)
            {
                // When no data comes back and the response is a package over-price result with
                // ResultCode 1 and a non-empty related item list, the first related item's package
                // detail is cancelled instead of showing an error; any other failure shows the
                // response's message.
                if (response.OriginResponse is MsgBoxResponse<MsgBoxPackageExistOverPriceResultVModel> { Data.ResultCode: 1, Data.ResultData: List<OrderItemData> relatedItems } && relatedItems?.Count > 0)
                {
                    await CancelPackageDetail(relatedItems[0]);
                }
                else
                {
                    await Container.AlertDialog.ShowErrorMessage(response.ErrorMessage);
                }
                return default;
            }
            // The flag is set on the freshly loaded definition, which is what the caller gets
            // back, not on the cart item.
            itemData.IsManualUpdateDishPrice = true;
            await RefreshOrderDishes();
            await RefreshDishSaleOutCacheData(false);
            DishInteractive.ContainerStateHasChanged();
            return itemData;
        }
        else
        {
            // Non-package items are repriced directly and the first updated item is returned.
            var (data, response) = await Container.InvokeInLoadingWithLoadingTimer(() => Service.ManualUpdateDishPriceById(dishes[0], price, priceType));
            if (data == null)
            {
                await Container.AlertDialog.ShowErrorMessage(response.ErrorMessage);
                return default;
            }
            await RefreshOrderDishes();
            await RefreshDishSaleOutCacheData(false);
            DishInteractive.ContainerStateHasChanged();
            return data?.FirstOrDefault();
        }
    }

    /// <summary>
    /// 取消手动更改菜品金额
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public async Task<OrderItemData> CancelManualUpdateDishPrice(OrderItemData i)
    {
        // The user must confirm first; declining returns null before any lookup or change.
        var (result, data) = await Container.AlertDialog.ShowConfirmMessage("确认取消当前菜品手动改价！");
        if (!result) return null;
        var (dishes, _) = Service.OrderLogic.GetItemsRange(x => x.GroupUniFlag == i.GroupUniFlag);
        if (dishes.Count == 0) return default;
        if (dishes[0].IsPackageMainItem)
        {
            var itemData = new OrderItemData();
            await itemData.FillByTable(i.ItemId);
            if (itemData.PackageChilds.Count == 0)
            {
                await Container.AlertDialog.ShowErrorMessage("没有找到套餐包含的价格信息！");
                return default;
            }
            // The package's child price data is passed so the service can restore the package
            // price.
            var (detailData, response) = await Container.InvokeInLoadingWithLoadingTimer(() => Service.CancelManualUpdateDishPackagePriceById(dishes[0], itemData.PackageChilds));
            if (detailData == null)
            {
                await Container.AlertDialog.ShowErrorMessage(response.ErrorMessage);
                return default;
            }
            itemData.IsManualUpdateDishPrice = false;
            await RefreshOrderDishes();
            await RefreshDishSaleOutCacheData(false);
            DishInteractive.ContainerStateHasChanged();
            return itemData;
        }
        else
        {
            // Unlike the package branch this call runs without the loading indicator, and the
            // null-conditional checks cover a null tuple as well as a null item list.
            var detailResult = await Service.CancelManualUpdateDishPriceById(dishes[0]);
            if (detailResult?.Item1 == null)
            {
                await Container.AlertDialog.ShowErrorMessage(detailResult?.Item2?.ErrorMessage);
                return default;
            }
            await RefreshOrderDishes();
            await RefreshDishSaleOutCacheData(false);
            DishInteractive.ContainerStateHasChanged();
            return detailResult.Item1?.FirstOrDefault();
        }
    }

    /// <summary>
    /// 删除菜品
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    [Obsolete]
    public async Task DeleteOrderDishByItem(OrderItemData item)
    {
        // CheckOrderItemData must pass before deletion; its message explains the refusal.
        if (Service.CheckOrderItemData(item, out var message) is false)
        {
            await Container.AlertDialog.ShowErrorMessage(message);
            return;
        }
        await Service.DeleteOrderDishByItem(item);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
    }

    #region 菜品通知状态切换(厨房、打印预览、等叫)

    /// <summary>
    /// 菜品转到厨房状态组
    /// </summary>
    /// <param name="item"></param>
    /// <param name="rememberTheState"></param>
    /// <returns></returns>
    public async Task<OrderItemData> TransferToKitchenByToken(OrderItemData item, bool rememberTheState = true)
    {
        if (Service.CheckOrderItemData(item, out var message) is false)
        {
            // The error dialog is not awaited here, so null is returned without waiting for the
            // user to close it.
            Container.AlertDialog.ShowErrorMessage(message);
            return null;
        }
        // rememberTheState is forwarded unchanged; it defaults to true.
        await Service.TransferToKitchenByToken(item, rememberTheState);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
        // The item is read again by Guid after the refresh, so the caller gets its state after the
        // move, not the object it passed in.
        var result = Service.OrderLogic.GetItemByGuid(item.Guid);
        return result;
    }
    /// <summary>
    /// 菜品转到打印预览状态组
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public async Task<OrderItemData> PreviewPrintByToken(OrderItemData item)
    {
        if (Service.CheckOrderItemData(item, out var message) is false)
        {
            Container.AlertDialog.ShowErrorMessage(message);
            return null;
        }
        // Same guard, service call, refresh and reread by Guid as the kitchen move, but targeting
        // the print-preview group.
        await Service.PreviewPrintByToken(item);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
        var result = Service.OrderLogic.GetItemByGuid(item.Guid);
        return result;
    }

    /// <summary>
    /// 菜品转到等叫状态组
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public async Task<OrderItemData> WaitUpToKitchenByOrderInByToken(OrderItemData item)
    {
        if (Service.CheckOrderItemData(item, out var message) is false)
        {
            Container.AlertDialog.ShowErrorMessage(message);
            return null;
        }
        // Moves the item into the wait-call group, then rereads it by Guid after refreshing.
        await Service.WaitUpToKitchenByOrderInByToken(item);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
        var result = Service.OrderLogic.GetItemByGuid(item.Guid);
        return result;
    }
    /// <summary>
    /// 保持原状
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public async Task<OrderItemData> KeepForNow(OrderItemData item)
    {
        if (Service.CheckOrderItemData(item, out var message) is false)
        {
            Container.AlertDialog.ShowErrorMessage(message);
            return null;
        }
        // The service method here is KeepForNother; the guard, refresh and reread by Guid follow
        // the same order as the other state moves.
        await Service.KeepForNother(item);
        await RefreshOrderDishes();
        await RefreshDishSaleOutCacheData(false);
        var result = Service.OrderLogic.GetItemByGuid(item.Guid);
        return result;
    }
    #endregion
}
