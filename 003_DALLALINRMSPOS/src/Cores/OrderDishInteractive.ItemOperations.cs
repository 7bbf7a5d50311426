/*
 * Runs item-level actions on the open order: removing items with an optional remark, moving
 * pre-working items to wait-call, editing order remarks, splitting a dish, copying items, toggling
 * call-up, and keeping unprocessed pay data. Most actions collect input from a modal or dialog
 * first. They then run the Service call inside Container.InvokeInLoadingWithLoadingTimer.
 * Afterwards they call RefreshOrderDishes and/or DishInteractive.ContainerStateHasChanged so the
 * screen shows the new order state.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.States;
using DALLALIN.RMS.BusinessLogicCommon.ThirdParty.ThirdOrderSaleMode;
using DALLALIN.RMS.BusinessLogicCommon.ViewModelsExtra;
using DALLALIN.RMS.Common.Enums;
using DALLALIN.RMS.Common.ExtraModel;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Extended;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.DishOperate.Modals;
using DALLALIN.RMS.POS.Components.Dishes.Modals;
using DALLALIN.RMS.POS.Modals.Payment;
using DALLALIN.RMS.POS.Modals.Window;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    /// <summary>
    /// The first item stands for the whole selection, and an empty list returns without effect. The
    /// remark prompt appears only when remark is true and the kitchen order holding that item has a
    /// non-blank HandleRemark. Otherwise remarkStr stays empty and SetItemRemarks receives an empty
    /// string.
    /// </summary>
    private async Task RemoveItem(List<ShowOrderItemVModel> items, bool remark)
    {
        var item = items.FirstOrDefault();
        if (item == null) return;
        var remarkStr = "";
        if (remark)
        {
            var orderListItem = Container.KitchenInteractive.Orders.FirstOrDefault(x => x.Order.OrderId == item.Item.OrderId);
            if (orderListItem != null && !string.IsNullOrWhiteSpace(orderListItem.HandleRemark))
            {
                // The modal gets the selection count and four preset remarks, the last of which
                // defaults to the item's own Remark. The order's existing HandleRemark is passed
                // in as well.
                var tmpRes = await OrderShowModal.Show(items.Count, item,
                    [
                        new OrderRemarkItem() { Name = "料不够", Remark = "料不够" },
                        new OrderRemarkItem() { Name = "暂不制作", Remark = "稍等" },
                        new OrderRemarkItem() { Name = "无法制作", Remark = "无法制作" },
                        new OrderRemarkItem() { Name = "其他", Remark = item.Item.Remark },
                    ], orderListItem.HandleRemark, (p) => new Task<string>(() => ""), false,
                    Container
                );
                // A blank answer cancels the removal, so nothing is sent to Service.
                if (string.IsNullOrWhiteSpace(tmpRes)) return;
                remarkStr = tmpRes;
            }
        }
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The ids of every selected item are sent, not only the first one.
            await Service.SetItemRemarks([.. items.Select(p => p.Id)], remarkStr);
            await RefreshOrderDishes();
            DishInteractive.ContainerStateHasChanged();
        });
    }
    #region UI-备料
    private async Task SetOrderItemWaitStatusRefresh()
    {
        // The current user's pre-working handles are fetched before the loading overlay opens,
        // then marked wait-call in one batch.
        var handles = await DishInteractive.GetCurrUserPreWorking();
        var isSuccess = false;
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await Service.SetBatchItemsWaitCall(handles);
            await RefreshOrderDishes();
            isSuccess = true;
        });
    }
    #endregion
    #region 业务-订单备注
    private async Task ChangeOrderRemark()
    {
        var result = await OrderShowModal.ShowOrderRemark(Container);
        // A null result means the remark dialog was closed without a choice.
        if (result == null) return;
        var remarks = result.Value.remarks;
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await Service.SetOrderRemarks(remarks);
            DishInteractive.ContainerStateHasChanged();
        });
    }
    #endregion
    #region 业务-拆菜
    private async Task SplitDish(ShowOrderItemVModel item)
    {
        // Package items are never split.
        if (item.Item.IsPackage == 1) return;
        var isSuccess = false;
        AppAlertDialog.AlertDialog dialog = null!;
        var num = item.Item.Num;
        // num is the item's full quantity. When NameEx is non-blank, it replaces Name in the
        // confirmation text.
        var message = $"你确认拆【{item.Item.Name}】的 [r]{num}份 [/r]吗？";
        if (!string.IsNullOrWhiteSpace(item.Item.NameEx))
        {
            message = $"你确认拆【{item.Item.NameEx}】的 [r]{num}份 [/r]吗？";
        }
        dialog = Container.AlertDialog.ShowCustomMessage(message, (alertDialog) =>
        {
            // Closes the dialog before the split runs. The split uses the chosen count, and a
            // confirmation message is shown before the dish list refreshes.
            async Task onItemClick(int splitNum)
            {
                await MessageDialogUtil.CloseAsync(alertDialog);
                await Container.InvokeInLoadingWithLoadingTimer(async () =>
                {
                    await Service.SplitOrderItem(item.Id, splitNum);
                    await Container.AlertDialog.ShowInfoMessage($"拆菜成功！");
                    isSuccess = true;
                    await RefreshOrderDishes();
                });
            }
            var builder = new RenderFragment(builder =>
            {
                // i numbers the outer render-tree frames, and index2 numbers the frames inside the
                // button content fragments.
                var i = 0;
                var index2 = 0;
                builder.OpenElement(i++, "div");
                builder.AddAttribute(i++, "class", "flex-col-bottom");
                builder.OpenElement(i++, "div");
                builder.AddAttribute(i++, "class", "flex-row-center pt-10");
                // Builds four buttons offering split counts from 1 to 4.
                for (var j = 0; j < 4; j++)
                {
                    // num is a fresh copy on each pass, so each click handler captures its own
                    // count. For example, the third button calls onItemClick(3).
                    var num = j + 1;
                    builder.OpenComponent<AppButton.Button>(i++);
                    builder.AddAttribute(i++, "BarButtonType", AppButton.ButtonType.SecondaryFormal);
                    builder.AddAttribute(i++, "Size", AppButton.Size.Medium);
                    builder.AddAttribute(i++, "Text", $"{num}份");
                    builder.AddAttribute(i++, "ChildContent", new RenderFragment(builder =>
                    {
                        builder.OpenElement(index2++, "span");
                        builder.AddAttribute(index2++, "class", $"fs-3");
                        builder.AddAttribute(index2++, "style", $"color:var(--color-textBlackPrimary);font-weight:800;");
                        builder.AddContent(index2++, $"{num}");
                        builder.CloseElement();
                        builder.OpenElement(index2++, "span");
                        builder.AddAttribute(index2++, "class", $"");
                        builder.AddContent(index2++, $"份");
                        builder.CloseElement();
                    }));
                    builder.AddAttribute(i++, "OnClick", EventCallback.Factory.Create(this, () => onItemClick(num)));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            });
            alertDialog.Builder = builder;
            // Cancel is the only standard button; picking a count closes the dialog through
            // onItemClick.
            alertDialog.Buttons =
            [
                StandardButton.Cancel,
            ];
        });
        await dialog.Execute();
    }
    #endregion
    #region 业务-复制菜品
    private async Task CopyItems(CopyOrderItemParamVModel result)
    {
        var isSuccess = false;
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The success message and the refresh happen only when CopyOrderItems returns true.
            if (await Service.CopyOrderItems(result))
            {
                await Container.AlertDialog.ShowInfoMessage("复制成功！");
                isSuccess = true;
                await RefreshOrderDishes();
            }
        });
    }
    #endregion
    #region 业务-置为叫起
    private async Task ConfigWaitUp(List<ShowOrderItemVModel> items)
    {
        var item = items.FirstOrDefault();
        if (item == null) return;
        var isSuccess = false;
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Quantity is Num times the unit's ConvertionRatio. If no item exceeds 1, all selected
            // ids are sent with the flag taken from the first item's IsCallUp == 1. If any item
            // exceeds 1, only those items are sent, with true. For example, items with products 2
            // and 1 lead to just the first id being sent with true.
            if (!items.Any(p => (p.Item.Num * p.Item.Unit.ConvertionRatio) > 1))
            {
                await Service.SetItemWaitCall([.. items.Select(p => p.Id)], item.Item.IsCallUp == 1);
            }
            else
            {
                await Service.SetItemWaitCall([.. items.Where(p => (p.Item.Num * p.Item.Unit.ConvertionRatio) > 1).Select(p => p.Id)], true);
            }
            isSuccess = true;
            await RefreshOrderDishes();
        });
        // Runs after the loading wrapper returns, outside the overlay.
        DishInteractive.ContainerStateHasChanged();
    }

    #endregion
    #region 权限-保存当前未处理订单
    /// <summary>
    /// 保存当前未处理订单
    /// </summary>
    public async Task SaveCurrOrderData(PosConsumptionPayInfoExt? tmpPayInfo, Action<PosConsumptionPayInfoExt?>? callBack)
    {
        // A null pay info returns without invoking callBack.
        if (tmpPayInfo == null)
        {
            return;
        }
        // Collects the activity id of every promo entry so the matching promos can be cleared.
        List<long> activityId = [.. tmpPayInfo.ConsumptionPromoDatas.Select(s => s.PosConsumptionPromoData.ActivityId)];
        var isOk = false;
        // The lambda given to ShowConfirmAlertDialog clears those promos. It then adds a
        // ConsumptionPayData copy of tmpPayInfo as empty pay data for the promos. isOk becomes
        // true only when that lambda reaches its end.
        await ShowConfirmAlertDialog(async () =>
        {
            await Service.ClearPromoByActivityId(activityId);
            Service.OrderLogic.AddEmptyPayDataForPromo(ObjectCopyUtil.CopyFrom<PosConsumptionPayInfo, ConsumptionPayData>(tmpPayInfo));
            DishInteractive.ContainerStateHasChanged();
            await Task.Delay(50);
            isOk = true;
        });
        // The callback receives the original tmpPayInfo when isOk is true, and null otherwise.
        callBack?.Invoke(isOk ? tmpPayInfo : null);
    }
    #endregion
}
