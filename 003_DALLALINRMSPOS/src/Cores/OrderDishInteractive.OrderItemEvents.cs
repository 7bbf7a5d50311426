/*
 * Implements the order-screen actions that work on the focused dish, on the multi-selected items,
 * or on the whole consumption. Most actions follow one path: take the selection, reject set-menu
 * children with a MessageException, optionally check an operator right through
 * Container.RightVerifyPower, show a dialog whose typed result (null, 0 or not Yes when closed)
 * decides whether to go on, call one Service method, and then reload with RefreshOrderDishes so
 * the screen reflects the changed order. Operator and authoriser ids come from LocalData's current
 * and authorising staff. Some dialogs get callbacks instead of returning a value, and they save on
 * every submit, so the order can change while they are still open.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐页操作事件（ExecuteOpeation）：改价、单品备注、整单备注、拆菜、作废订单、免单
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 改价

    /// <summary>
    /// 修改所选菜品的单价：菜品可改价（与点单页改价按钮相同：未退、未赠送、非套餐子菜）、操作员有改价权限时弹出改价窗口，保存后刷新
    /// </summary>
    private async Task OnChangeItemPriceEvent()
    {
        // This is the row every later step uses without a null check.
        var dish = CheckIsEmptySelectedDish();
        // Eligibility is checked before the permission prompt, so an ineligible dish fails with a
        // message and never asks for authorisation.
        if (!BusinessHelper.CanChangePriceDish(dish))
        {
            throw new MessageException("不允许修改价单!");
        }
        // A false result, such as a denied or cancelled authorisation, ends the action quietly
        // without a message.
        if (!await Container.RightVerifyPower(Role.PosOperateType.修改商品单价))
        {
            return;
        }
        if (dish.Item.PackageFlag == OrderDishPackageFlag.Child)
        {
            throw new MessageException("套餐子商品不允许修改单价!");
        }
        // The dialog edits the row's first origin item and returns a ChangePriceExtraVModel, or
        // null when it is closed without saving.
        var result = await Container.AlertDialog.ShowDialog<ChangeDishPriceDialog, ChangePriceExtraVModel>(new DialogCompOption
        {
            Title = "修改商品价格",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Dish"] = dish.FirstOriginItem
            }
        });
        if (result != null)
        {
            // The price is stored against the row id, and then the list is reloaded so the totals
            // show the new price.
            await Service.ChangeItemPrice(dish.Id, result);
            await RefreshOrderDishes();
        }
    }

    #endregion

    #region 备注

    /// <summary>
    /// 单品备注：弹窗中每次勾选都保存到所选菜品并刷新，关闭后再刷新一次
    /// </summary>
    private async Task OnItemRemarkEvent()
    {
        var dish = CheckIsEmptySelectedDish();
        // The dialog gets two callbacks instead of returning remarks: the getter reads the row's
        // current remark list (an empty list when that is null), and the setter saves each change
        // at once.
        await Container.AlertDialog.ShowDialog<ItemRemarkDialog, DialogResult>(new DialogCompOption
        {
            Title = $"单品备注-{dish.Item.ItemName}",
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["GetItemRemarks"] = new Func<List<string>>(() => dish.Item?.RemakList ?? new()),
                ["SetItemRemarks"] = new Func<List<string>, Task>(async remarks =>
                {
                    // Remarks are stored as one comma-joined string on this single row, and a null
                    // list saves an empty string. For example, ["less salt","no onion"] becomes
                    // "less salt,no onion".
                    await Service.SetItemRemarks(new List<string> { dish.Id }, string.Join(",", remarks ?? new List<string>()));
                    await RefreshOrderDishes();
                    // Notifies the container so the list behind the open dialog redraws with the
                    // saved remark.
                    DishInteractive.ContainerStateHasChanged();
                })
            }
        });
        // Reloads once more after the dialog closes, whatever the dialog returned.
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 整单备注：弹窗中每次勾选都保存到消费单，关闭后刷新
    /// </summary>
    private async Task OnOrderRemarkEvent()
    {
        await Container.AlertDialog.ShowDialog<OrderRemarkDialog, DialogResult>(new DialogCompOption
        {
            Title = "整单备注",
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                // 已设置的整单备注：消费单备注按逗号拆分
                ["GetOrderRemarks"] = new Func<List<string>>(() => (Service.OrderLogic.Consumption.Remark ?? string.Empty)
                    .Split(',', StringSplitOptions.RemoveEmptyEntries).ToList()),
                ["SetOrderRemarks"] = new Func<List<string>, Task>(async remarks =>
                {
                    // Unlike the item setter, this passes the list on unchanged and does not
                    // reload the order here; it only raises the redraw, and the reload follows
                    // after the dialog closes.
                    await Service.SetOrderRemarks(remarks);
                    DishInteractive.ContainerStateHasChanged();
                })
            }
        });
        // The reload runs after the dialog closes, so the order shows every remark change saved
        // while the dialog was open.
        await RefreshOrderDishes();
    }

    #endregion

    #region 拆菜

    /// <summary>
    /// 拆菜：输入拆出的份数（关闭弹窗时为0，不拆），从所选菜品拆出为单独一行
    /// </summary>
    private async Task OnSplitOrderItemEvent()
    {
        var dish = CheckIsEmptySelectedDish();
        // Set-menu children cannot be split off their parent row.
        if (dish.Item.PackageFlag == OrderDishPackageFlag.Child)
        {
            throw new MessageException("套餐子商品不能拆分!");
        }
        // The dialog gets the row's quantity cast to int, so 2.5 becomes 2.
        var splitNum = await Container.AlertDialog.ShowDialog<SplitOrderItemNumDialog, int>(new DialogCompOption
        {
            Title = $"拆分菜品({dish.Item.ItemName})",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["CurrentNumber"] = (int)dish.FirstOriginItem.ItemNum
            }
        });
        // Zero (the dialog was closed) or a negative value skips the split entirely.
        if (splitNum > 0)
        {
            await Service.SplitOrderItem(dish.Id, splitNum);
            await RefreshOrderDishes();
        }
    }

    #endregion

    #region 作废订单

    /// <summary>
    /// 作废订单：有作废权限时选择作废原因，作废后刷新桌台并执行调用方的后续动作（如关闭点餐页）
    /// </summary>
    private async Task OnCancelOrderEvent(OrderOpeationEventArg opeationEventArg)
    {
        // A denied authorisation ends the void without a message and without opening the reason
        // dialog.
        if (!await Container.RightVerifyPower(Role.PosOperateType.作废订单, 0))
        {
            return;
        }
        var result = await Container.AlertDialog.ShowDialog<CancelOrderDialog, CancelOrderParamVModel>(new DialogCompOption
        {
            Title = "选择作废原因",
            Size = Size.ExtraExtraLarge,
        });
        // Null means no reason was chosen, and the order is left as it was.
        if (result == null)
        {
            return;
        }
        // The table refresh message is sent only after CancelOrder returns, so a void that throws
        // sends no refresh and skips everything below.
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await Service.CancelOrder(result);
            LocalData.LocalMessage.SendTableRefreshMsg();
        }, "作废中..");
        await RefreshOrderDishes();
        // AfterExecute is the caller's follow-up, called with an empty string and only after a
        // completed void.
        if (opeationEventArg.AfterExecute != null)
        {
            await opeationEventArg.AfterExecute("");
        }
    }

    #endregion

    #region 免单

    /// <summary>
    /// 免单：弹窗输入免单原因，提交后按免单结账（FreeOrderCheckOut）并关闭弹窗；已结账时与结账相同，离开已结账的订单
    /// </summary>
    private async Task OnFreeOrderEvent()
    {
        // Checkout happens inside the dialog's submit callback, and the dialog closes with Yes
        // only if FreeOrderCheckOut returns without throwing.
        await Container.AlertDialog.ShowDialog<FreeOrderDialog, DialogResult>(new DialogCompOption
        {
            Title = "免单",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["OnSubmit"] = new Func<FreeOrderEventArgs, Task>(async ev =>
                {
                    await FreeOrderCheckOut(ev);
                    await ev.Sender.Close(DialogResult.Yes);
                })
            }
        });
        // The consumption status, not the dialog result, decides what happens next, so closing the
        // dialog without submitting falls through to a plain reload.
        if (Service.OrderLogic.Consumption.ConsumptionStatus == DiningOrderStatus.ClearPaid)
        {
            // Once the order is fully paid, the service reference is cleared and the busy and
            // success flags are set before AfterSettled runs; the reload below is skipped because
            // Service is now null.
            Service = null;
            IsExecuteFuncBusinessing = false;
            isSuccess = true;
            await AfterSettled();
            return;
        }
        await RefreshOrderDishes();
    }

    #endregion

    #region 赠送

    /// <summary>
    /// 赠送/取消赠送：已赠送的菜品确认后取消赠送；否则弹出赠送窗口（窗口内校验赠送权限、原因和数量），按所填数量赠送
    /// </summary>
    private async Task OnItemGiftAndCancelGiftEvent()
    {
        var dish = CheckIsEmptySelectedDish();
        // A nonzero FreeType marks a row that has already been given away, so the same action
        // turns into cancelling the gift after a Yes confirmation.
        if (dish.Item.FreeType != 0)
        {
            if (await Container.AlertDialog.ShowConfirm($"确认取消赠送：[{dish.Item.ItemName}] ?") == DialogResult.Yes)
            {
                await Service.CancelPresent(new List<string> { dish.Id });
                await RefreshOrderDishes();
            }
            return;
        }
        // The dialog gets the row and the live OrderLogic, and returns a ManualPresentParamVModel,
        // or null when it is cancelled.
        var param = await Container.AlertDialog.ShowDialog<GiveOrderItemDialog, ManualPresentParamVModel>(new DialogCompOption
        {
            Title = "赠送菜品",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Dish"] = dish,
                ["OrderLogic"] = Service.OrderLogic
            }
        });
        if (param != null)
        {
            // 窗口只带回原因和数量，操作员与授权人取当前登录和本次授权的员工
            param.OperatorId = LocalData.CurrentStaffId;
            param.OperatorName = LocalData.CurrentStaffName;
            param.AuthId = LocalData.AuthStaffId;
            param.AuthName = LocalData.AuthStaffName;
            await Service.OrderItemPresent(param);
            await RefreshOrderDishes();
        }
    }

    #endregion

    #region 复制菜品

    /// <summary>
    /// 复制菜品：在当前订单未退的菜品中勾选并选择目标桌台与复制方式，复制到目标桌台
    /// </summary>
    private async Task OnCopyOrderItemsEvent()
    {
        // Only rows that are neither returned nor removed are offered, and an order with none
        // throws before the dialog opens.
        var sourceItems = Service.OrderLogic.SelectedOrder.OrderItems.Where(t => t.IsReturn == 0 && !t.IsRemoved).ToList();
        if (sourceItems.Count == 0)
        {
            throw new MessageException("没有可复制的菜品");
        }
        var param = await Container.AlertDialog.ShowDialog<CopyOrderItemsDialog, CopyOrderItemParamVModel>(new DialogCompOption
        {
            Title = "复制菜品",
            Size = Size.ExtraExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Items"] = sourceItems
            }
        });
        if (param == null)
        {
            return;
        }
        // The copy records only the operator; no authoriser is set for it.
        param.OperatorId = LocalData.CurrentStaffId;
        param.OperatorName = LocalData.CurrentStaffName;
        // This flag is captured by the lambda, because the loading-timer call used here returns no
        // value.
        var copied = false;
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            copied = await Service.CopyOrderItems(param);
        });
        // A false result skips the table refresh and the success message, but the order is still
        // reloaded.
        if (copied)
        {
            LocalData.LocalMessage.SendTableRefreshMsg();
            await Container.AlertDialog.ShowInfoMessage("复制成功！");
        }
        await RefreshOrderDishes();
    }

    #endregion

    #region 称重

    /// <summary>
    /// 修改称重：弹出称重窗口，按称得的重量与点菜单位数量确认所选菜品的重量
    /// </summary>
    private async Task OnEditItemWeightEvent()
    {
        var dish = CheckIsEmptySelectedDish();
        var result = await Container.AlertDialog.ShowDialog<DishWeightDialog, DishWeightDialogResult>(new DialogCompOption
        {
            Title = "称重菜",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Dish"] = dish.FirstOriginItem
            }
        });
        // Only a result that carries an OrderDish is saved; a closed dialog gives null and changes
        // nothing.
        if (result?.OrderDish != null)
        {
            // Stores the weighed amount as ItemNum together with the order unit count, plus the
            // dialog's flag for printing a weight bill.
            await Service.ConfirmItemWeight(dish.Id, result.OrderDish.ItemNum, result.OrderDish.OrderUnitNum, result.PrintWeightBill);
            await RefreshOrderDishes();
        }
    }

    #endregion

    #region 抹零

    /// <summary>
    /// 手动抹零：amount 为抹零金额（0 为取消抹零），操作员与授权人取当前登录和本次授权的员工
    /// </summary>
    private async Task ManualRoundoffAmount(decimal amount)
    {
        await Service.ManualRoundoff(new ManualRoundoffParamVModel
        {
            Amount = amount,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName
        });
        // Reloads so the payable total reflects the new round-off amount.
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 自定义抹零：输入抹零金额，最多为可抹零金额（抹分、抹角）中最大的一项
    /// </summary>
    private async Task OnManualRoundoffBySelfEvent()
    {
        // The dialog's cap is the largest allowed round-off amount, and with no allowed options
        // DefaultIfEmpty makes it 0. For example, allowances of 0.30 and 2.30 give a cap of 2.30.
        var maxAmount = Service.OrderLogic.GetManualAllowRoundoffAmounts().Select(t => t.amount).DefaultIfEmpty(0).Max();
        var amount = await Container.AlertDialog.ShowDialog<InputManualRoundoffAmountDialog, decimal?>(new DialogCompOption
        {
            Title = "自定义抹零",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["MaxRoundoffAmount"] = maxAmount
            }
        });
        // Null means the dialog was cancelled; 0 is passed on like any other amount.
        if (amount != null)
        {
            await ManualRoundoffAmount(amount.Value);
        }
    }

    #endregion

    #region 单品折扣/减免

    /// <summary>
    /// 单品折扣/减免：对所选菜品（多选时为全部选中项）弹出折扣减免窗口，提交时校验权限后保存
    /// </summary>
    private async Task OnItemDiscountOrReduceEvent()
    {
        // Works on the whole items selection rather than a single focused dish, and any set-menu
        // child in it blocks the whole action.
        var dishes = items;
        if (dishes.Exists(t => t.Item.PackageFlag == OrderDishPackageFlag.Child))
        {
            throw new MessageException("套餐子商品不能设置折扣或减免!");
        }
        // The dialog returns no discount itself; it calls OnItemManualDiscountSubmit through an
        // EventCallback created for Container, and that handler closes the dialog once the save
        // succeeds.
        await Container.AlertDialog.ShowDialog<SetDishDiscountDialog, DialogResult>(new DialogCompOption
        {
            Title = "单品折扣/减免",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Dishes"] = dishes,
                ["OnSubmit"] = Microsoft.AspNetCore.Components.EventCallback.Factory.Create<ManualItemDiscountEventArgs>(Container, OnItemManualDiscountSubmit)
            }
        });
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 折扣减免窗口提交：折扣要手动折扣权限、减免要手动减免权限（同时在订单副本上模拟，校验多次折扣/减免的特殊权限），
    /// 确认与已有优惠的冲突后保存并关闭窗口；保存失败时窗口保持打开
    /// </summary>
    private async Task OnItemManualDiscountSubmit(ManualItemDiscountEventArgs ev)
    {
        // Type decides both which right is checked and which promotion code is compared below:
        // Discount maps to UserMultiDiscount, and anything else maps to ItemDiscReducePrice.
        var isDiscount = ev.Data.Type == ManualItemDiscountParamVModel.DiscountType.Discount;

        // 在订单副本上按授权人模拟本次优惠，校验特殊权限，不改动当前订单
        Task<string> CheckSpecialPermission(LoginInfo authUser, long authId)
        {
            // Deep copies of the order and of the request keep the simulation from touching the
            // live order or the dialog's data.
            var orderLogic = Service.OrderLogic.DeepClone();
            var data = ObjectCopyUtil.DeepCloneByEmit(ev.Data);
            data.AuthId = authId;
            data.AuthName = DataCache.Instance.GetStaffDisplayNameById(authId);
            data.OperatorId = LocalData.CurrentStaffId;
            data.OperatorName = DataCache.Instance.GetStaffDisplayNameById(data.OperatorId);
            // Applies the discount to the copy, then keeps the promos of this type on the selected
            // item groups; the special-permission check weighs these against all the promos on the
            // copy.
            orderLogic.SetItemManualDiscount(data);
            var currentPromos = orderLogic.ConsumptionPromos.Where(t => ev.Data.GroupUniFlags.Contains(t.ItemGroupUniFlag)
                && t.PromoCode == (isDiscount ? PromotionCode.UserMultiDiscount : PromotionCode.ItemDiscReducePrice)).ToList();
            return isDiscount
                ? UIHelper.CheckDiscountSpecialPermission(Container.AlertDialog, orderLogic.Consumption.Id, orderLogic.ConsumptionPromos, currentPromos, authUser)
                : UIHelper.CheckReduceSpecialPermission(Container.AlertDialog, orderLogic.Consumption.Id, orderLogic.ConsumptionPromos, currentPromos, authUser);
        }

        // Two callbacks go to RightVerifyPower: andOtherPower runs the simulation for the current
        // user with the stored authoriser id, and checkOtherPower runs it for whoever logs in to
        // authorise, using their own staff id.
        var hasPower = await Container.RightVerifyPower(isDiscount ? Role.PosOperateType.ManualSaleDiscount : Role.PosOperateType.ManualOrderPriceReduct,
            andOtherPower: () => CheckSpecialPermission(LocalData.CurrentUser, LocalData.AuthStaffId),
            checkOtherPower: loginInfo => CheckSpecialPermission(loginInfo, loginInfo.StaffId));
        if (!hasPower)
        {
            return;
        }
        // After the check passes, the real request is stamped with the authoriser from LocalData
        // and with display names from the staff cache.
        var param = ev.Data;
        param.AuthId = LocalData.AuthStaffId;
        param.AuthName = DataCache.Instance.GetStaffDisplayNameById(param.AuthId);
        param.OperatorId = LocalData.CurrentStaffId;
        param.OperatorName = DataCache.Instance.GetStaffDisplayNameById(param.OperatorId);
        // Conflicts are checked against the live order; any conflict asks for confirmation, and
        // any answer other than Yes returns with the discount dialog still open.
        var conflictPromos = Service.OrderLogic.CheckManualItemDiscountPromoConflict(param);
        if (!conflictPromos.IsNullOrEmpty())
        {
            if (await Container.AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(new DialogCompOption
            {
                Title = "提醒",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(OrderPromoConflictMsgDialog.CurrentPromoCode)] = PromotionCode.UserDiscount,
                    [nameof(OrderPromoConflictMsgDialog.ConflictPromos)] = conflictPromos
                }
            }) != DialogResult.Yes)
            {
                return;
            }
        }
        // The close and the reload follow the save inside the same loading call, so a save that
        // throws skips both, and the discount dialog stays open for another try.
        await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            await Service.SetItemManualDiscount(param);
            await ev.Sender.Close();
            await RefreshOrderDishes();
        });
    }

    #endregion

    #region 购物车菜品数量、删除

    /// <summary>
    /// 修改购物车菜品数量：未确认重量的称重菜弹出称重窗口，其余输入新的数量（按与原数量的差值修改）；
    /// 套餐子菜不能改数量，已下单或非普通菜品不处理
    /// </summary>
    private async Task OnChangeShopCartItemNumEvent()
    {
        var dish = CheckIsEmptySelectedDish();
        // Set-menu children are rejected with a message before any other check runs.
        if (dish.Item.PackageFlag == OrderDishPackageFlag.Child)
        {
            throw new MessageException("套餐的商品不能设置数量！");
        }
        // Rows that are already ordered, or that are not NoCook items, are skipped without a
        // message.
        if (!dish.Item.IsShopCart || dish.Item.ItemType != OrderDishItemType.NoCook)
        {
            return;
        }
        // A weighed item still waiting for its weight gets the weighing dialog instead of a number
        // input.
        if (dish.Item.ConfirmWeightStatus == OrderDishConfirmWeightType.WaitConfirm)
        {
            await OnEditItemWeightEvent();
            return;
        }
        var numResult = await Container.AlertDialog.ShowDialog<InputDishNumDialog, InputDishNumDialogResult>(new DialogCompOption
        {
            Title = $"修改数量({dish.Item.ItemName})",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Dish"] = dish.FirstOriginItem
            }
        });
        // Action 1 为确定，其余（或关闭窗口）数量不变
        if (numResult != null && numResult.Action == 1)
        {
            // The typed total goes to ChangeOrderNum together with the row.
            await ChangeOrderNum(dish, numResult.ItemNum);
        }
    }

    /// <summary>
    /// 删除购物车菜品：移出所选（多选时为全部选中项）的购物车菜品，刷新点餐区和沽清数据
    /// </summary>
    private async Task OnDeleteShopCartItemEvent()
    {
        // Only cart rows are kept from the selection, so ordered rows mixed in with cart rows are
        // dropped without notice; the message appears only when no cart rows remain.
        var keys = items.Where(t => t.Item.IsShopCart).Select(t => t.Id).ToList();
        if (keys.Count == 0)
        {
            throw new MessageException("已下单的菜品不能删除");
        }
        await Service.RemoveShopCartItem(keys);
        await RefreshOrderDishes();
        // Also reloads the sold-out cache, which no other action in this part does.
        await RefreshDishSaleOutCacheData();
    }

    #endregion

    #region 等叫

    /// <summary>
    /// 等叫：所选菜品（多选时为全部选中项）都已等叫时取消等叫，否则设为等叫
    /// </summary>
    private async Task OnItemWaitCallEvent()
    {
        var dishes = items;
        // The action cancels only when every selected row has IsCallUp == 1, so a mixed selection
        // sets all rows to wait-call. For example, two rows flagged 1 and one flagged 0 give
        // isCancel false. An empty selection gives true and passes an empty key list.
        var isCancel = dishes.All(t => t.Item.IsCallUp == 1);
        await Service.SetItemWaitCall(dishes.Select(t => t.Id).ToList(), isCancel);
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 批量等叫：在弹窗中选择要等叫的菜品
    /// </summary>
    private async Task OnBatchItemsWaitCallEvent()
    {
        // The picker lists GetShowItems in wait-call mode and returns the chosen row keys; null or
        // an empty list does nothing.
        var itemKeys = await Container.AlertDialog.ShowDialog<SelectShopCartItemsDialog, List<string>>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Items"] = Service.OrderLogic.GetShowItems(),
                ["CurrentBusiness"] = SelectShopCartItemsDialog.BusinessType.WaitCall
            }
        });
        if (itemKeys != null && itemKeys.Count > 0)
        {
            // Batch mode only ever sets wait-call and never cancels it.
            await Service.SetItemWaitCall(itemKeys, false);
            await RefreshOrderDishes();
        }
    }

    #endregion

    #region 划菜

    /// <summary>
    /// 划菜：所选（多选时为全部选中项）已下单的菜品记为已划，划菜人为当前员工
    /// </summary>
    private async Task OnCrossItemEvent()
    {
        // All selected row ids go in one call, together with the operator and the authoriser.
        await Service.CrossItems(new CrossItemParamVModel
        {
            ItemUniKeys = items.Select(t => t.Id).ToList(),
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName
        });
        await RefreshOrderDishes();
    }

    #endregion

    #region 操作日志

    /// <summary>
    /// 订单操作日志：有查看操作日志权限时显示当前消费单的操作日志
    /// </summary>
    private async Task OnOrderOperationLogEvent()
    {
        // Viewing the log needs the log right, and a denied check returns without a message.
        if (!await Container.RightVerifyPower(Role.PosOperateType.查看操作日志, 0))
        {
            return;
        }
        // The dialog is keyed only by the consumption id, and its result is ignored.
        await Container.AlertDialog.ShowDialog<DALLALIN.RMS.POS.Pages.Order.OrderOperationLogDialog, DialogResult>(new DialogCompOption
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object?>
            {
                ["ConsumptionId"] = Service.OrderLogic.Consumption.Id,
            }
        });
    }

    #endregion
}
