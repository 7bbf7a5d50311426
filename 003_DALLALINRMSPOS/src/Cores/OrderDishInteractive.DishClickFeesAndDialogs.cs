/*
 * Handles dish clicks, fee buttons, group-order table selection and the dialogs these open for the
 * order screen. A click runs under a busy flag so only one runs at a time, and it is routed by its
 * source type. Plain dishes open a cooking/feeding picker, either inline or in a dialog. Dialogs
 * come from a pool in `_queueDialog`, get a z-index from `dialogIndexMap` under a lock, and return
 * their result through a `TaskCompletionSource` passed in as the `ReturnTask` parameter. The
 * pooled dialog is given back when that result arrives or the call fails.
 */
using System.Text.Json;
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Cores;

public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 点餐相关
    public async Task DishClickAsync(DishClickEventData data)
    {
        // A click that arrives while another is still running is dropped, not queued.
        if (IsExecuteFuncBusinessing)
            return;

        IsExecuteFuncBusinessing = true;
        // The last callback clears the busy flag, so later clicks are accepted again.
        await Container.Invoke(async () =>
        {
            switch (data.SourceType)
            {
                case DishClickSourceType.Dish:
                    await OnDishClick(data);
                    break;
                case DishClickSourceType.GiftDish:
                    await OnAddGiftDishClick(data);
                    break;
                default:
                    // Any source type other than Dish or GiftDish raises a message exception.
                    throw MessageException.GetException("状态错误");
            }
        }, null, () =>
        {
            IsExecuteFuncBusinessing = false;
            return Task.CompletedTask;
        });
    }

    private async Task AfterSelectCookingWithRequestOrEditOrderItem(ShowOrderItemVModel item)
    {
        // Only single dishes get the picker; package rows and non-dish items fall through and
        // nothing happens.
        if (item.Item.ItemType == OrderDishItemType.Dish && item.Item.PackageFlag != OrderDishPackageFlag.Package)
        {
            // With a fixed cooking panel on screen, the item is selected there and no dialog is
            // shown.
            if (DishInteractive.IsFixedCookingContainter)
            {
                await DishInteractive.SetSelectedItem(item);
                return;
            }
            var data = new DialogCompOption
            {
                Title = "请选择加料或做法",
                ModalClass = "m-bs-custom-modal m-bs-order-dish-modal m-bs-order-dish-modal--rightfull",
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["Dish"] = item.FirstOriginItem,
                    ["OnCookingSelected"] = new Func<OrderItemData, List<(BiRequestInfo, BiDishRequestTypeMapInfo)>, Task<OrderItemData>>(CookingOrFeedingSelected),
                    ["OnChangeFeedingNum"] = new Func<OrderItemData, (OrderItemData itemData, int feedNum), Task<OrderItemData>>(ChangeFeedingNum),
                },
            };
            // The V2 path uses this class's pooled, z-indexed dialog; the other path uses the
            // container's alert dialog service.
            if (IsUseV2RequestSelectDialog())
            {
                await ShowDialog<DishRequestSelectDialog, BootstrapBlazor.Components.DialogResult>(data);
            }
            else
            {
                await Container.AlertDialog.ShowDialog<DishRequestSelectDialog, BootstrapBlazor.Components.DialogResult>(data);
            }
        }
    }

    #endregion
    #region 费用操作
    public async Task FeeOperationAsync(OrderFeeData fee)
    {
        // Only service fees and the Other type are handled; any other fee type is ignored.
        if (fee.FeeType == OrderFeeType.ServiceFee)
        {
            await ExecuteOpeation(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.OrderServiceFee,
            });
        }
        else if (fee.FeeType == OrderFeeType.Other)
        {
            await ExecuteOpeation(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.PrepareAmount,
            });
        }
    }

    #endregion
    #region 合单

    public async Task GroupOrderOperationAsync()
    {
        if (Service.OrderLogic.IsGroupOrder == true)
        {
            var data = new DialogCompOption
            {
                Title = "选中桌台",
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["Orders"] = Service.OrderLogic.Orders.Select(data => data.Order).ToList(),
                    ["SelectedOrderIds"] = Service.OrderLogic.GroupOrderedIds!
                },
            };
            var result = await Container.AlertDialog.ShowDialog<SelectGroupOrderDishTables, SelectGroupOrderDishTablesResult>(data);
            if (result != null)
            {
                await Container.InvokeInLoadingWithLoadingTimer(async () =>
                {


                },
                "加载中，请稍候...");
            }
        }
    }

    #endregion
    #region 对话框

    /// <summary>
    /// Closes any dialog recorded by `CloseLastDialogFunc` first, so at most one page dialog stays
    /// open through this entry point.
    /// </summary>
    public async Task<TResult> ShowPageDialog<TDialog, TResult>(DialogCompOption option) where TDialog : BaseDialog<TResult>
    {
        if (CloseLastDialogFunc != null)
        {
            await ClosePageDialog();
        }
        return await ShowDialog<TDialog, TResult>(option);
    }

    /// <summary>
    /// 在对话会话框会话块中打开对话框,并获取此前/完成渲染后，则可在此处做处理。
    /// </summary>
    private async Task<TResult> ShowDialog<TDialog, TResult>(DialogCompOption option, Func<TDialog, Task>? funAfterShow = null) where TDialog : BaseDialog<TResult>
    {
        OrderDishDialogComp dialog;
        // An empty pool means every pooled dialog is already in use, so the call fails instead of
        // waiting.
        if (!_queueDialog.TryDequeue(out dialog!))
        {
            throw MessageException.GetException("对话框已用完");
        }
        try
        {
            var dialogTcs = new TaskCompletionSource<TResult>();
            TDialog? dialogComp = default;
            var componentParamters = option.ComponentParamters ?? new Dictionary<string, object?>();
            // The dialog component receives this source as `ReturnTask`, and the method returns
            // whatever result is set on it.
            componentParamters["ReturnTask"] = dialogTcs;
            option.ComponentParamters = componentParamters;

            lock (dialogIndexMapLocker)
            {
                // The new dialog is stacked one above the highest open index; for example, with
                // open dialogs at 1 and 2, it gets 3, and the first dialog gets 1.
                int nextIndex = dialogIndexMap.Count > 0 ? dialogIndexMap.Values.Max() : 0;
                nextIndex++;
                dialogIndexMap[dialog] = nextIndex;
                option.ZIndex = nextIndex;
            }

            var returnTaskAfterRender = new TaskCompletionSource<bool>();
            // A body template supplied by the caller is kept; otherwise the dialog renders
            // `TDialog` with the collected parameters.
            if (option.BodyTemplate == null)
            {
                option.BodyTemplate = BodyTemplate;
            }
            if (option.ShowHeader && option.ShowHeaderCloseButton)
            {
                option.HeaderToolbarTemplate = HeaderTemplate;
            }
            await dialog.Show(option);
            // The callback runs only after the component reference is captured (render done) and
            // the option's `ShowTask` reports true; without a callback neither is awaited.
            if (funAfterShow != null)
            {
                if (await returnTaskAfterRender.Task)
                {
                    if (await option.ShowTask!.Task)
                    {
                        await funAfterShow(dialogComp);
                    }
                }
            }
            // Lets `ShowPageDialog` close this dialog later through its component's `Close`.
            CloseLastDialogFunc = CloseDialog;
            return await dialogTcs.Task;

            // 对话框内容：渲染 TDialog 并传入参数，渲染完成后记下组件实例
            void BodyTemplate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
            {
                int index = 0;
                // Sequence numbers run 0, 1, 2… in a fixed order, so each render produces the same
                // tree shape for the diff.
                builder.OpenComponent(index++, typeof(TDialog));
                foreach (var item in componentParamters)
                {
                    builder.AddAttribute(index++, item.Key, item.Value);
                }
                // Capturing the reference stores the component instance for `CloseDialog` and
                // `funAfterShow` and signals that rendering has finished.
                builder.AddComponentReferenceCapture(index++, com =>
                {
                    dialogComp = (TDialog)com;
                    returnTaskAfterRender.TrySetResult(true);
                });
                builder.CloseComponent();
            }

            // 标题栏的关闭按钮
            void HeaderTemplate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
            {
                int index = 0;
                builder.OpenComponent(index++, typeof(Button));
                builder.AddAttribute(index++, "Color", Color.None);
                builder.AddAttribute(index++, "class", "btn-close");
                builder.AddAttribute(index++, "aria-label", "Close");
                builder.AddAttribute(index++, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(option, CloseDialog));
                builder.CloseComponent();
            }

            // 关闭本对话框
            async Task CloseDialog()
            {
                // If the component has not rendered yet there is nothing to close, so the click
                // does nothing.
                if (dialogComp != null)
                {
                    await dialogComp.Close();
                }
            }
        }
        finally
        {
            // Runs after the result arrives or on failure: the dialog goes back to the pool and
            // its z-index slot is freed.
            _queueDialog.Enqueue(dialog);
            lock (dialogIndexMapLocker)
            {
                dialogIndexMap.Remove(dialog);
            }
        }
    }

    #endregion
}
