/*
 * Routes order-dish operations from the POS order screen to local handler functions.
 * OrderDishEvent handles cancelling or returning dishes, cancelling presents and splitting merged
 * dishes, while OrderDishEventNormal handles ordering, quantity edits, discount checks, coupons,
 * deposit checks and jumping to the current dish. Each public method switches on the EventType of
 * the OrderOpeationEventArgs, runs one local function and returns its bool. Separately, the
 * handlers set the shared isSuccess field, so the return value and isSuccess can differ. The
 * handlers read and change shared state: orderDish, SelectedDishes, OrderDishes and the current
 * consumption held by Service.OrderLogic.
 */
using BootstrapBlazor.Components;

using HF_ReaderLib;

using Microsoft.Extensions.Logging;

using NetCoreServer;

using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Abstractions;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.NonStorage;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Helper;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Helper;
using DALLALIN.RMS.POS.Pages.CYZF;
using DALLALIN.RMS.POS.Pages.Expense;
using DALLALIN.RMS.POS.Pages.Member;
using DALLALIN.RMS.POS.Pages.Snack;
using DALLALIN.RMS.POS.Pages.Table;
using DALLALIN.RMS.POS.Pages.Takeway_TakeFood;
using DALLALIN.RMS.POS.Pages.Weight;
using DALLALIN.RMS.POS.Shared;
using DALLALIN.RMS.POS.Shared.Order;

using DALLALIN.RMS.Print.VModels;
using DALLALIN.RMS.Print.VModels.Printer;
using DALLALIN.RMS.Print.VModels.Printer.Text;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        /// <summary>
        /// The returned bool means different things per branch. For cancels it can mean "handled,
        /// nothing more to do" or "a cancel happened", and CancelDishPart and
        /// CancelDishMergerResult return true even when the user declines. Check isSuccess to learn
        /// whether data actually changed.
        /// </summary>
        public async Task<bool> OrderDishEvent(OrderOpeationEventArgs opeationEventArg)
        {
            // Cancels or returns the selected dishes, or all dishes when IsSelectAllDishes is set.
            // Sent combo dishes are turned into a present instead. Other terminals' edits are
            // reconciled, a cancellation plan is built with CancelOrderDishCacheFiltBuilder, and
            // the cancel is applied either directly or after a confirmation dialog.
            async Task<bool> CancelOrderDish()
            {
                // Fills the page refresh callback only when the caller left it null, so a callback
                // supplied by the caller is kept.
                opeationEventArg.ClearPageRefreshCallBack ??= HandleRefreshOrderAmoutFlow;
                // With no selection and no select-all flag, nothing is cancelled and the method
                // falls through to return false.
                if (SelectedDishes.Count > 0 || IsSelectAllDishes)
                {
                    hangOrderButton.IsShowEvent = false;
                    // Select-all replaces SelectedDishes with a snapshot of every current order
                    // dish, so the filter below sees the whole order.
                    if (IsSelectAllDishes)
                        SelectedDishes = OrderDishes.ToList();
                    // Items with IsUnSetCostItem or IsGiveAway set are never sent to the cancel
                    // path. For example, selecting one given-away dish and one normal dish leaves
                    // only the normal dish here.
                    List<ShowOrderItemVModel> needCancelItems = SelectedDishes.Where(t => !t.IsUnSetCostItem && !t.IsGiveAway).ToList();

                    //判断选择的单品是否都不需要退单
                    if (needCancelItems.Count <= 0)
                    {
                        // The short delay lets the screen settle before the info dialog opens.
                        // Returning false tells the caller that no cancel took place.
                        await Task.Delay(200);
                        await Container.AlertDialog.ShowInfoMessage(
                            "您选中的都不属于需要退单的菜品，已取消所有选择",
                            "错误", ModalClosable.Close, null);
                        return false;
                    }

                    //查询餐台信息
                    CategoryItem cItem = null;

                    //过滤出套餐的退单
                    var packageItems = needCancelItems.Where(t => t.Item.ItemType == DishType.Combo).ToList();
                    // Only combo-type items are checked for having been sent to the kitchen.
                    // Non-combo items go straight to building the cancel parameters.
                    if (packageItems.Count > 0)
                    {
                        // If any selected combo dish has already been produced, the whole request
                        // becomes a present of the current orderDish. No cancel is attempted, and
                        // the method returns false after the present.
                        var isHaveDishSent = await CheckSelectOrderDishIsSent(packageItems);
                        //有已经出品的菜，则都变为办理赠送 
                        if (isHaveDishSent)
                        {
                            var selectOrder = OrderLogic.Consumption;
                            // Count 0 and PresentToParent false are passed unchanged to
                            // Service.OrderItemPresent. ConfirmMsgCallBack lets the service ask
                            // the user a question and proceed only when the dialog closes with OK.
                            var giveParam = new ManualPresentParamVModel()
                            {
                                OrderId = selectOrder.Id,
                                ItemId = orderDish.Id,
                                Count = 0,
                                IsIgnoreCheckCurrentOrder = false,
                                CurrentOrderId = null,
                                OperatorId = LocalData.CurrentStaffId,
                                OperatorName = LocalData.CurrentStaffName,
                                ConfirmMsgCallBack = async (msg, title) =>
                                {
                                    var modalRef = await Container.AlertDialog.AlertCustomCompontentView("操作确认", msg, isCancelBtn: false);
                                    var result = await modalRef.GetResultAsync();
                                    return result.Dialog == ModalResult.OK;
                                },
                                PresentToParent = false
                            };
                            // The present runs under a loading overlay. isSuccess and both refresh
                            // messages are set only after OrderItemPresent returns without
                            // throwing.
                            await Container.ShowLoadingWithActionAsync(async () =>
                            {
                                await Service.OrderItemPresent(giveParam);
                                isSuccess = true;

                                LocalData.LocalMessage.SendTableRefreshMsg();
                                LocalData.LocalMessage.SendOrderChangedMsg(Service.OrderLogic.Consumption.Id, MessageBusinessType.赠送菜品);
                            }, "远程赠送中");

                            // For 堂吃 orders the table selection is refreshed after the present.
                            // cItem is still null at this point.
                            if (Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.堂吃)
                                await SetSelectionTable(cItem);
                            return false;
                        }
                    }

                    // OnlyCancelOrderItem is false. CurrentOrderAmount and CurrentOrderPoints
                    // start at their defaults and are accumulated in the buffet loop below.
                    var cancelParam = new CancelOrderParamVModel()
                    {
                        CancelName = LocalData.CurrentStaffName,
                        CancelUserId = LocalData.CurrentStaffId,
                        Client = ClientType.POS,
                        OnlyCancelOrderItem = false,
                    };

                    // Collects every cached table, deposit and take-away order into one list. The
                    // cancellation builder receives it as amwfAllOrderinfos.
                    List<BaseOrderInfo> allOrderinfos = new List<BaseOrderInfo>();
                    ConsumptionCache.GetTablesOrders(allOrderinfos);
                    ConsumptionCache.GetDepositOrders(allOrderinfos);
                    ConsumptionCache.GetTakeAwayOrders(allOrderinfos);
                    int currentDateItemNums = 0;
                    // The buffet branch matches on the exact runtime type, so a subclass of
                    // BuffetBusinessLogic does not enter it.
                    if (opeationEventArg.BusinessLogic.GetType() == typeof(BuffetBusinessLogic))
                    {
                        if (RechargeOrders != null)
                        {
                            // Each buffet meal order of each recharge order is wrapped as a
                            // RechargeOrderInfo that carries the parent's customer name, so
                            // recharge meals are searched together with the other orders.
                            foreach (var depositOrderInfo in RechargeOrders)
                            {
                                allOrderinfos.AddRange(depositOrderInfo.BuffetMealOrders.Select(t => new RechargeOrderInfo(t) { CustomerId = t.CustomeId, CustomerName = depositOrderInfo.CustomeName }));
                            }
                        }
                        // Reads the back-food flag and ScoreQuant from the first buffet meal order
                        // only. First() throws if the consumption has no buffet meal orders.
                        var isNeedBanFood = (Service as BuffetBusinessLogic).OrderLogic.BuffetConsumption.BuffetMealOrders.First().IsNeedBackFood;
                        currentDateItemNums = (Service as BuffetBusinessLogic).OrderLogic.BuffetConsumption.BuffetMealOrders.First().ScoreQuant;
                        foreach (var item in needCancelItems)
                        {
                            decimal notBanDishNum = 0;
                            // When back-food is required and the dish returns to inventory, the
                            // return count defaults to BackOrAddQuant. A non-zero count already
                            // set on the item is kept. CalculateAmount decides whether the
                            // no-amount or the checkout return field is written.
                            if (isNeedBanFood && item.Item.IsBackInventory)// 退菜
                            {
                                if (item.CalculateAmount)
                                    item.NoAmountCountForReturn = item.NoAmountCountForReturn == 0 ? item.Item.BackOrAddQuant : item.NoAmountCountForReturn;
                                else
                                    item.CheckoutCountForReturn = item.CheckoutCountForReturn == 0 ? item.Item.BackOrAddQuant : item.CheckoutCountForReturn;
                            }
                            else
                            {
                                if (item.CalculateAmount == false)
                                {
                                    if (!item.IsGiveAway)
                                    {
                                        // When some checked-out quantity exists beyond the
                                        // unchecked part, the unchecked count and cost are zeroed
                                        // first, so the next line returns the full CheckoutCount.
                                        // Example: CheckoutCount 3 and UnCheckoutCount 1 give 2 >
                                        // 0, UnCheckoutCount becomes 0, and CheckoutCountForReturn
                                        // becomes 3.
                                        if (item.CheckoutCount - item.UnCheckoutCount > 0)
                                        {
                                            item.UnCheckoutSumCost = 0;
                                            item.UnCheckoutCount = 0;
                                        }

                                        item.CheckoutCountForReturn = item.CheckoutCount - item.UnCheckoutCount + notBanDishNum;
                                        // Reached when CheckoutCount equals UnCheckoutCount, as in
                                        // 2 − 2 = 0. The return count is then set to
                                        // notBanDishNum.
                                        if (item.CheckoutCountForReturn == 0)
                                            item.CheckoutCountForReturn = notBanDishNum;
                                    }
                                }
                                else
                                {
                                    // For amount-based items with any unchecked total, Amount and
                                    // UnCheckoutItemNum are cleared. Such items then add 0 to
                                    // CurrentOrderAmount below but still add their ScorePoint.
                                    if (item.TotalUnCheckout != 0)
                                    {
                                        item.Amount = 0;
                                        item.UnCheckoutItemNum = 0;
                                    }
                                    item.NoAmountCountForReturn = Math.Abs(notBanDishNum) + item.NoAmountCount;
                                    if (!item.IsGiveAway)
                                    {
                                        cancelParam.CurrentOrderAmount += item.Amount;
                                        cancelParam.CurrentOrderPoints += item.ScorePoint;
                                    }

                                    // The item's SumCost is copied into CheckoutSumCostNoAmount so
                                    // the cancel carries the full cost of the returned quantity.
                                    item.CheckoutSumCostNoAmount = item.SumCost;
                                }

                                // Compares the item's Date with a day computed from today and the
                                // WorkTimeType setting. Items on that day lower
                                // currentDateItemNums by their CheckoutCount, and every other item
                                // raises it.
                                if (item.Date == DateTime.Today - ((OrderAmountLogicManager.WorkTime.WorkTimeType == WorkTimeType.次日凌晨钟点结 ? 1 : 0) * DateTime.Today.TimeOfDay - new TimeSpan(4, 0, 0))) currentDateItemNums -= item.CheckoutCount;
                                else currentDateItemNums += item.CheckoutCount;
                            }
                        }
                    }

                    #region 多端菜品状态实时性提醒

                    // Loads this terminal's grouped combo items from storage. Except on the next
                    // line keeps the in-memory GroupItems that are not among them, using the
                    // element type's equality.
                    var thisTerminalGroupItems =
                        await TableOrderDataManager.QueryGroupOrderItemById(Service.OrderLogic.Consumption.Id); // 本终端分组菜如果本终端已经删除，则其他终端的数据不会再显示，因此，仅需保障本终端分组菜品是准确的即可
                    var otherGroupItems = GroupItems.Except(thisTerminalGroupItems);

                    // Reloads the consumption's ordered dishes. Any item to cancel whose Id is
                    // absent from that reload is treated as belonging to another terminal.
                    var localOrderedItems = await RefreshConsumptionOrderDishSource();
                    var currentTerminalOrderedItems = localOrderedItems.Where(t => needCancelItems.Exists(item => item.Id == t.Id)).ToList();
                    var otherTerminalItems = needCancelItems.Except(currentTerminalOrderedItems).ToList();
                    var otherWaitSaveDishes = otherTerminalItems.Where(t => t.IsWaitSave).ToList();

                    // Because otherWaitSaveDishes is taken from otherTerminalItems, any non-empty
                    // list moves those unsaved dishes out of otherTerminalItems. They stay in
                    // their own list for the builder, and the else branch clears an already empty
                    // list.
                    if (otherTerminalItems.Exists(t => otherWaitSaveDishes.Contains(t))) otherTerminalItems = otherTerminalItems.Except(otherWaitSaveDishes).ToList();
                    else otherWaitSaveDishes.Clear();
                    // Dishes whose IsReallyOrderDish is false were removed elsewhere. The user
                    // must confirm; declining aborts with false. Once confirmed they are dropped,
                    // and if none remain the method returns true without cancelling anything.
                    if (otherTerminalItems.Exists(t => t.IsReallyOrderDish == false))
                    {
                        var notExistsItems = otherTerminalItems.Where(t => t.IsReallyOrderDish == false).ToList();
                        var msg = "当前操作的菜品【" + string.Join(",", notExistsItems.Select(t => t.Item.ItemName)) + "】在其他终端已经被删除过,请确认？";
                        if (false == await Container.AlertDialog.ShowAutoClosedConfirmMessage(msg))
                        {
                            return false;
                        }
                        otherTerminalItems = otherTerminalItems.Except(notExistsItems).ToList();
                        if (otherTerminalItems.Count == 0) return true;
                        // Clears the selection after the user confirmed other-terminal deletions,
                        // so stale rows are no longer selected.
                        SelectedDishes = new List<ShowOrderItemVModel>();
                    }

                    // Hands the collected state to the builder, which returns the confirmation
                    // text, the final list of items to cancel and the fixed-sold cache. Every list
                    // given to it is a snapshot or a new empty list, except GroupItems and
                    // needCancelItems.
                    CancelOrderDishCacheFiltBuilder cacheFiltBuilder = new CancelOrderDishCacheFiltBuilder()
                    {
                        AmwfOrderLogic = OrderLogic,
                        amwfOrderDishes = OrderDishes.ToList(),
                        ItemsToCancel = needCancelItems,
                        amwfAllOrderInfos = allOrderinfos,
                        AlertDialog = Container.AlertDialog,
                        AmwfSelectedTable = SelectedTable,
                        AmwfService = Service,
                        OtherTerminalItems = otherTerminalItems,
                        OtherWaitSaveDishes = otherWaitSaveDishes,
                        BusinessLogicIsBuffetBusinessLogic = opeationEventArg.BusinessLogic.GetType() == typeof(BuffetBusinessLogic),
                        OrderItemCache = ConsumptionCache.OrderItem as IConcellingOrderItemCache,
                        cancelOrderParamVModel = cancelParam,
                        HangOrderDepositData = new List<ConsumptionDepositData>(),
                        GroupPackageItems = GroupItems,
                        ConsumptionCache = ConsumptionCache,
                        ScoreItemOnlyParamVModel = new List<ScoreItemOnlyParamVModel>(),
                    };
                    //获取取消点菜的参数
                    var result = await cacheFiltBuilder.BuildCacheToCaceling();
                    // A null result from the builder ends the cancel quietly with true and no
                    // dialog.
                    if (result == null) return true;
                    var confirmMessage = result.ConfirmMessage;
                    var allCancellingItems = result.AllCancellingItems;
                    var fixSoldCancelOrderCache = result.FixSoldCancelOrderCache;

                    #endregion
                    // When every item's combo group is still WAIT_COOK, the cancel is applied
                    // without a dialog and returns true. All() on an empty list is also true and
                    // takes that path.
                    var isConfirmCancelOrder = allCancellingItems.All(t => Service.OrderLogic.Consumption.ComboGroup.GetComboGroup(t).CookStatus == OrderItemCookStatus.WAIT_COOK);
                    if (!isConfirmCancelOrder)
                    {
                        (cancelParam.CancelOrderItemId, cancelParam.IsCancelCombo) = GetCancelItemId();
                        if (cancelParam.IsCancelCombo)
                            SelectedDishes = RefreshConsumptionOrderDish().Where(t => t.GroupId == cancelParam.CancelOrderItemId).ToList();
                        // The dialog offers three outcomes. The broadcast button cancels with the
                        // extra true flag and notifies every terminal. OK cancels and notifies
                        // only when ConfirmCancelConsumption reports success. Cancel just closes
                        // and returns true.
                        var res = await Container.AlertDialog.AlertCustomCompontentView("订单确认", confirmMessage, (op, x) =>
                        {
                            op.AutoFocus = true;
                            op.IsAblePostEverywhereBtn.IsEnable = true;
                            op.IsAblePostEverywhereBtn.ComfimCancelOrderHandle =
                                async (evt) =>
                                {
                                    await ConfirmCancelConsumption(allCancellingItems, result, true);
                                    evt.Callback(true);
                                    LocalData.LocalMessage.SendOrderChangedMsg(Service.OrderLogic.Consumption.Id, MessageBusinessType.取消菜品);
                                    await Container.AlertDialog.ShowAutoClosedTip("退单处理完成，正全端广播");
                                };
                            op.OnPostInitialize = async (container, element) =>
                            {
                                // Waits briefly for the dialog to render, then scrolls its content
                                // to the bottom so the end of a long confirmation message is
                                // visible.
                                await Task.Delay(300);
                                element.ScrollTop = element.ScrollHeight;
                            };
                            return op;
                        },
                            async () =>
                            {
                                var state = await ConfirmCancelConsumption(allCancellingItems, result);
                                if (state)
                                {
                                    LocalData.LocalMessage.SendOrderChangedMsg(Service.OrderLogic.Consumption.Id, MessageBusinessType.取消菜品);
                                }
                                return state;
                            }, () =>
                            {
                                return Task.FromResult(true);
                            });
                        // Combo groups are refreshed after the dialog whatever the user chose, so
                        // group state reflects any cancel applied from inside the dialog.
                        await OrderLogic.Consumption.RefreshComboGroups();

                        if (Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.堂吃)
                            await SetSelectionTable(cItem);
                        bool existsCancelItem = OrderLogic.Consumption.Details.Exists(t => t.CurrentState == PosOrderItemState.DeletedItem);
                        // Returns true only when the dialog closed with OK and at least one
                        // item is now marked deleted. All other outcomes return false.
                        return res.Dialog == ModalResult.OK && existsCancelItem;
                    }
                    else
                    {
                        await ConfirmCancelConsumption(allCancellingItems, result);
                        return true;
                    }
                }
                return false;
            }
            // Cancels the present on orderDish. When ignoreCancelMsg is false the user must
            // confirm first. Returns true and sets isSuccess only when CancelPresent ran. Any
            // exception from CancelPresent propagates before the success message.
            async Task<bool> CancelOrderSingleItem(bool ignoreCancelMsg = false)
            {
                var ret = false;
                if (!ignoreCancelMsg)
                {
                    if (await Container.AlertDialog.ShowAutoClosedConfirmMessage($"确认取消单品：[{orderDish.ItemFullName}] ?"))
                    {
                        ret = true;
                    }
                }
                else ret = true;

                if (ret)
                {
                    await Service.CancelPresent(orderDish.Id);
                    await Container.AlertDialog.ShowInfoMessage("取消赠送成功！");
                    await RefreshOrderDishes();
                    isSuccess = true;
                    return true;
                }

                return false;
            }
            // Cancels one part dish. Manual presents are cancelled without a prompt. Present or
            // cost dishes without a VIP price may be handled as a present instead. The remaining
            // cases remove the dish after confirmation and refresh its combo group.
            async Task<bool> CancelDishPart()
            {
                var filtAlertTitle = "";
                //判断是否手动赠送菜品
                if (orderDish.IsVipPrice == false && orderDish.IsClickGivedishes)
                    return await CancelOrderSingleItem(true);
                //判断商品是否设为厅房  bug5732
                if (orderDish.VipPriceIsSet == false && (orderDish.IsPresent || orderDish.IsCost))
                {
                    // The label shown in the prompt is 赠送 for presents and 工本费 for cost items.
                    // Presents win when both flags are set.
                    filtAlertTitle = "";
                    if (orderDish.IsPresent) { filtAlertTitle = "赠送"; }
                    else if (orderDish.IsCost) { filtAlertTitle = "工本费"; }
                    //如果商品未设置客户，也未设为厅房，则不是自动赠送，老实退单。。。不允许直接取消
                    bool ret_des = false;
                    if (orderDish.IsPresent || orderDish.IsCost)
                    {
                        string msg = $"您正在直接退菜![{filtAlertTitle}]菜品，是否仍要继续退菜操作?  \n点 -----  确认:退菜  /  取消:{filtAlertTitle}";
                        // OK continues to the normal cancel below. The other button runs
                        // RetreatCancel with a present parameter and returns Cancel, which makes
                        // this method return true without removing the dish.
                        var modedlRef = await (Container as BaseComponent).AlertDialog.AlertConfirmView(""
                            , msg
                            , () =>
                            {
                                //退菜
                                return Task.FromResult(ModalResult.OK);
                            }
                             , async () =>
                             {
                                 //赠送
                                 var opComfirmParam = new OrdreRetreatManualPresentParamVModel()
                                 {
                                     CurrentOrderId = ConsumptionCache.Id,
                                     ItemId = orderDish.Id,
                                     Count = 0,
                                     IsIgnoreCheckCurrentOrder = false,
                                     ConfirmMsgCallBack = async (msg, title) =>
                                     {
                                         var modalRef = await Container.AlertDialog.AlertCustomCompontentView("操作确认", msg, isCancelBtn: false);
                                         var result = await modalRef.GetResultAsync();
                                         return result.Dialog == ModalResult.OK;
                                     },
                                     OpeationTitle = $"退菜未赠送，菜品设为{filtAlertTitle}处理",
                                     PresentToParent = false
                                 };

                                 //需要菜品内码来启动，默认走全局取消退菜确认消息
                                 var result = await Service.RetreatCancel(orderDish.Id, opComfirmParam);
                                 isSuccess = true;
                                 return ModalResult.Cancel;
                             });

                        // Waits for the dialog result after either button's action has run, so by
                        // this point RetreatCancel has already completed on the cancel side.
                        var cres = await modedlRef.GetResultAsync();
                        ret_des = cres.Dialog == ModalResult.OK;
                        if (!ret_des)
                        {
                            return true;
                        }
                    }
                }
                //如果点的菜是赠送菜，直接取消赠送
                if (orderDish.IsPresent && orderDish.IsClickGivedishes == false)
                {
                    // A present dish that was not a manual give is handled as a cancel of the
                    // present, with its own prompt. True is returned whether or not the user
                    // confirmed.
                    await CancelOrderSingleItem();
                    return true;
                }

                if (await Container.AlertDialog.ShowAutoClosedConfirmMessage($"确认取消单品：[{orderDish.ItemFullName}] ?"))
                {
                    // For 自提 and 寄存 orders, a cost item with a VIP price is first handed to
                    // SetCombinationPayDishPart before it is removed.
                    if ((Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.自提 || Service.OrderLogic.Consumption.OrderProperty == OrderPropertyType.寄存) && orderDish.IsCost && orderDish.VipPriceIsSet == true)
                    {
                        await Service.SetCombinationPayDishPart(orderDish);
                    }

                    // The order of steps matters: remove the dish, rebuild combo groups, reload
                    // the list, then reload the dish's combo group from the database and recompute
                    // its amounts. GetComboGroup may return null for a dish outside any group.
                    await OrderDishes.Remove(orderDish);

                    await Service.RefreshComboGroups();
                    await RefreshOrderDishes();
                    var group = OrderLogic.Consumption.ComboGroup.GetComboGroup(orderDish);
                    if (group != null)
                    {
                        await group.RefreshFromDb();
                        group.RefreshComboAmounts();
                    }
                    isSuccess = true;
                }

                return true;
            }
            // Splits a merged dish back into its parts after confirmation. It returns true even
            // when declined; isSuccess is set only when the split ran.
            async Task<bool> CancelDishMergerResult()
            {
                if (await Container.AlertDialog.ShowAutoClosedConfirmMessage($"确认取消合并菜品：[{orderDish.CheckoutItemFullName}的{orderDish.Count}份] ?"))
                {
                    await Service.SplitCombinationDish(orderDish);
                    await RefreshOrderDishes();
                    isSuccess = true;
                }

                return true;
            }

            // Every event type not matched above ends here and returns true. Only JoinFoolContent
            // shows a message.
            async Task<bool> OtherAblePart()
            {
                if (opeationEventArg.EventType == OrderOpeationEventType.JoinFoolContent)
                {
                    await Container.AlertDialog.ShowInfoMessage("正在开发中,敬请期待...", "开发中...");
                }
                return true;
            }
            // Three cancel event types share the bulk cancel path, and CancelPresentDish and
            // CancelOrderTempRecord share the single present-cancel path with a prompt.
            switch (opeationEventArg.EventType)
            {
                case OrderOpeationEventType.CancelComboAllDish:
                case OrderOpeationEventType.CancelOrderLimit:
                case OrderOpeationEventType.CancelOrderAllDish:
                    return await CancelOrderDish();
                case OrderOpeationEventType.CancelPresentDish:
                    return await CancelOrderSingleItem();

                case OrderOpeationEventType.CancelOrderTempRecord:
                    return await CancelOrderSingleItem();

                case OrderOpeationEventType.PartOrderDish:
                    return await CancelDishPart();
                case OrderOpeationEventType.DistillCancelOrderDish:
                    return await CancelDishMergerResult();

                default:
                    return await OtherAblePart();
            }
        }
        /// <summary>
        /// Handles ordering-side events on the current order. Each local function validates or
        /// applies one kind of change and sets isSuccess when data changed. Event types not listed
        /// in the switch return true and do nothing.
        /// </summary>
        public async Task<bool> OrderDishEventNormal(OrderOpeationEventArgs opeationEventArg)
        {
            async Task<bool> OneKeyOrderDish()
            {
                // Runs only for table-cost business logic that has a minimum-consumption item
                // configured. Otherwise the method returns true with no change.
                if (opeationEventArg.BusinessLogic is IOrderTableCostBusinessLogic)
                {
                    if (BaseOrderTableCostBusinessLogic.MinConsumption != null)
                    {
                        await RefreshOrderDishes();
                        // Looks for the single present item that is not a table cost and has
                        // OriginPrice 0. SingleOrDefault throws if more than one matches, and
                        // nothing happens if none does.
                        ShowOrderItemVModel minCostSendItem = Service.OrderLogic.Consumption.Details.SingleOrDefault(t => t.IsTableCost == false && t.IsPresent && t.OriginPrice == 0);
                        if (minCostSendItem != null)
                        {
                            // The new present reuses the found item's ExtraAccount and operator,
                            // with count 1, and passes it to ToGiveMinConsumption.
                            var costItemVModel = new ShowOrderItemVModel()
                            {
                                Item = BaseOrderTableCostBusinessLogic.MinConsumption,
                                IsPresent = true,
                                ExtraAccount = minCostSendItem.ExtraAccount,
                                OperatorId = minCostSendItem.OperatorId,
                                OperatorName = minCostSendItem.OperatorName,
                                Count = 1,
                            };
                            await Service.ToGiveMinConsumption(costItemVModel);
                            isSuccess = true;
                        }
                    }
                }
                return true;
            }
            async Task<bool> HandleCouponOrderDish()
            {
                // Without coupon data, returns false at once. A failed meal-coupon check shows the
                // returned message after a fixed prefix and also returns false.
                if (couponData == null) return false;
                List<string> msgs = new List<string>();
                var requestData = new CouponSettleRequestVModel() { OrderId = OrderLogic.Consumption.Id };
                (bool b, string msg) = await CouponHelper.CheckOrderMeelCoupon(ConsumptionCache.Details, requestData, msgs, couponData);
                if (b == false)
                {
                    if (b == false)
                        await Container.AlertDialog.ShowErrorMessage($"需要" + msg, "");

                    return false;
                }

                return true;
            }
            async Task<bool> DiscountOrder()
            {
                // Checks only non-promotion dishes with a positive checkout count. One failing
                // dish stops the check with an error and false.
                var orderDishes = OrderDishes.Where(t => t.ActivityDiscount.DiscountType != ActivityItemTypeEnum.PROMOTIONS &&
                 t.CheckoutCount > 0).ToList();
                var currentDiscountItems = orderDiscount.CurrentDiscountItems;
                foreach (var item in orderDishes)
                {
                    var goodsOnly = Math.Round(item.Item.SalesPrice, 1);
                    var originPrice = Math.Round(item.OriginPrice, 1);
                    // The rate is OriginPrice over SalesPrice times 10, both rounded to one
                    // decimal. For example, 40 / 50 × 10 = 8.0, which fails against a
                    // MinDiscountCap of 8.5. Dishes with a zero sales price skip the rate test to
                    // avoid dividing by zero.
                    if (goodsOnly != 0 && (Math.Round(originPrice / goodsOnly * 10, 1) < orderDiscount.MinDiscountCap || currentDiscountItems.MinDiscountCap < orderDiscount.MinDiscountCap))
                    {
                        await Container.AlertDialog.ShowErrorMessage($"每道菜品折扣不能小于{orderDiscount.MinDiscountCap}(折)", "折扣失败");
                        return false;
                    }

                    // The dish's ItemType must be in ableDiscountType. The error lists every
                    // allowed type.
                    if (false == ableDiscountType.Contains(item.Item.ItemType))
                    {
                        await Container.AlertDialog.ShowErrorMessage($"该菜品[{item.Item.ItemName}]不属于[{string.Join("，", ableDiscountType)}]，不可参与手动折扣操作", $"可参与折扣类型错误");
                        return false;
                    }
                }

                if (IsDiscountSaleDish)
                {
                    var selectDish = SelectedDishes.FirstOrDefault(t => t.IsDiscountSaleDish);
                    if (selectDish != null)
                    {
                        // Staff-entered discounts without manager approval look up the
                        // discount-sale dish by the selected dish's discount name. Every other
                        // setting uses the default lookup.
                        var discountSaleDish = !LocalSetting.Current.Setting.IsNeedManagerAlterDiscount && LocalSetting.Current.Setting.IsNeedStaffEnterDiscount ? GetDiscountSaleDish(selectDish.SetDiscount.DiscountName) : GetDiscountSaleDish();
                        if (discountSaleDish == null)
                        {
                            await Container.AlertDialog.ShowAutoClosedTip("没有检查到消费金,折让菜", "提示");
                            return false;
                        }

                        // Only a discount-sale dish with a negative TotalPrice may be changed.
                        // Zero or positive values are rejected.
                        if (discountSaleDish.TotalPrice >= 0)
                        {
                            await Container.AlertDialog.ShowErrorMessage($"此折让菜品[{discountSaleDish.DishName}]非消费金,折让菜.不允许修改");
                            return false;
                        }
                    }
                }
                return true;
            }
            // Changes the quantity of a single ordered dish. Discount-sale permission settings can
            // route the input straight to SetDiscountSaleDish. Otherwise the change is confirmed
            // through the input handler, may require a manager login, and is then written with
            // OrderDishes.Update.
            async Task<bool> OrderSingleDishItem()
            {
                if (!orderDish.CanModify)
                {
                    await Container.AlertDialog.ShowAutoClosedConfirmMessage("此菜品已点,不可修改", "错误");
                    return false;
                }

                // A dish that cannot simply add count can still grow as separate
                // one-dish-one-preparation portions. Confirming sets IsExpandedOneSelfAction on
                // the parent OrderItem; declining returns false.
                if (false == orderDish.CanAddCount)
                {
                    if (await Container.AlertDialog.ShowAutoClosedConfirmMessage("此菜是否已经有做法要求，数量只能扩展为不同份的一菜一做，是否确认？", "提醒"))
                    {
                        (orderDish.GetParent<OrderItem>() as OrderItem).IsExpandedOneSelfAction = true;
                    }
                    else return false;
                }

                // Convert.ToDecimal throws if the "input" parameter is missing or cannot be
                // converted.
                var inputNum = Convert.ToDecimal(opeationEventArg.Parameter["input"]);
                // Any of three conditions skips the input dialog: staff-entered discount without
                // manager approval, or a manager already confirmed while either manager setting is
                // on.
                if ((!LocalSetting.Current.Setting.IsNeedManagerAlterDiscount && LocalSetting.Current.Setting.IsNeedStaffEnterDiscount) ||
                    (LocalSetting.Current.Setting.IsNeedManagerAlterDiscount && Container.IsManagerConfirmd) ||
                    (LocalSetting.Current.Setting.IsNeedManagerAlterDiscountSaleDish && Container.IsManagerConfirmd))
                {
                    await Container.ShowLoadingWithActionAsync(() => Service.SetDiscountSaleDish(orderDish, inputNum));
                    isSuccess = true;
                }
                else
                {
                    await SetCurrentInput(inputNum, "修改 [" + orderDish.Item.ItemName + "] 数量为");
                    // The progress message uses a ten-hour timeout, so it stays up until
                    // HideMessage runs after the input handler completes.
                    Container.SetCurrentInputConfirmFlag(async (inputnum) => await Container.BlazorInstance.ShowProcessMessage(ModalIcon.Info, $"正修改 [{orderDish.Item.ItemName}] 数量为 {inputnum}/{orderDish.Count}份", new TimeSpan(10, 0, 0)));
                    var result = await Container.SetCurrentInputHandler;
                    await Container.BlazorInstance.HideMessage();
                    if (result.isSuccess)
                    {
                        // A manager login is required only when the quantity actually changes.
                        // Cancelling the login dialog returns true with no update.
                        if (inputNum != orderDish.Count)
                        {
                            if (true == LocalSetting.Current.Setting.IsNeedManagerAlterDiscountSaleDish ||
                                (true == LocalSetting.Current.Setting.IsNeedManagerAlterDiscount && false == Container.IsManagerConfirmd))
                            {
                                var dlg = Container.CreateDialog<StaffLoginDialog>();
                                await dlg.SetParamers(new StaffLoginParam()
                                {
                                    IsNeedManagerPower = true
                                }.SetConfirmdAction(() =>
                                {
                                    Container.ChangeManagerStatusState(true);
                                    return true;
                                }));
                                var dsr = await dlg.ShowAsync();
                                if (dsr != DialogResult.OK)
                                    return true;
                            }
                        }
                        // The update uses inputNum read from the event parameter. The
                        // discount-sale amount is recalculated afterwards from the updated dish.
                        await Container.ShowLoadingWithActionAsync(async () =>
                        {
                            await OrderDishes.Update(orderDish, inputNum);
                        });
                        await Service.CalculateDiscountSaleDish(orderDish);
                        isSuccess = true;
                    }
                }
                return true;
            }
            // Changes the not-yet-ordered quantity of a dish through the same input confirmation
            // flow, with no manager check. The value written comes from the event parameter.
            async Task<bool> HandelNotOrderSingleDishItem()
            {

                if (!orderDish.CanModify)
                {
                    await Container.AlertDialog.ShowAutoClosedConfirmMessage("此菜品已点,不可修改", "错误");
                    return false;
                }
                await SetCurrentInput(Convert.ToDecimal(opeationEventArg.Parameter["input"]), "修改未下单 [" + orderDish.Item.ItemName + "] 数量为");
                Container.SetCurrentInputConfirmFlag(async (inputNum) => await Container.BlazorInstance.ShowProcessMessage(ModalIcon.Info, $"正修改[{orderDish.Item.ItemName}]未下单数量为 \n{orderDish.TotalWaitOrder} 变 {inputNum}", new TimeSpan(10, 0, 0)));
                var result = await Container.SetCurrentInputHandler;
                await Container.BlazorInstance.HideMessage();
                if (result.isSuccess)
                {

                    await Container.ShowLoadingWithActionAsync(async () =>
                    {
                        await OrderDishes.Update(orderDish, Convert.ToDecimal(opeationEventArg.Parameter["input"]));
                    });
                    isSuccess = true;
                }

                return true;
            }
            // Opens the combo editor with IsShowCount enabled and resets the flag after
            // HandleOrder returns. isSuccess is true only when HandleOrder succeeds and Validate
            // returns false.
            async Task<bool> OrderCombinationDishItem()
            {
                if (opeationEventArg.EventType == OrderOpeationEventType.EditCombination && false == orderDish.CanModify)
                {
                    await Container.AlertDialog.ShowAutoClosedConfirmMessage("此菜品已点,不可修改", "错误");
                    return false;
                }

                (orderDish as ShowOrderComboGroupVM).IsShowCount = true;
                bool b = await orderDish.HandleOrder();
                (orderDish as ShowOrderComboGroupVM).IsShowCount = false;
                if (b)
                    isSuccess = false == await Service.OrderLogic.Consumption.Validate();
                return b;
            }
            // Follows the same steps as the combo handler, for OrderPackage events.
            async Task<bool> OrderPackageDishItem()
            {
                if (opeationEventArg.EventType == OrderOpeationEventType.EditCombination && false == orderDish.CanModify)
                {
                    await Container.AlertDialog.ShowAutoClosedConfirmMessage("此菜品已点,不可修改", "错误");
                    return false;
                }

                (orderDish as ShowOrderComboGroupVM).IsShowCount = true;
                bool b = await orderDish.HandleOrder();
                (orderDish as ShowOrderComboGroupVM).IsShowCount = false;
                if (b)
                    isSuccess = false == await Service.OrderLogic.Consumption.Validate();
                return b;
            }
            // The result of HandleOrder is ignored, and isSuccess and the return value are always
            // true.
            async Task<bool> OneKeyOrderAllDish()
            {
                await orderDish.HandleOrder();
                isSuccess = true;
                return true;
            }
            async Task<bool> HandleCoupon()
            {
                // The coupon setter comes from the "CouponSetter" parameter. The lookup passed to
                // ConductCouponSettlement maps a group id to the matching combo-group row, or
                // null.
                var couponSetter = opeationEventArg.Parameter["CouponSetter"] as PopCommandCourseOfCouponSetterImpl;
                var result = await OrderHelper.ConductCouponSettlement(ConsumptionCache, couponSetter, (gid) =>
                    {
                        var groupPackage = this.OrderDishes.FirstOrDefault(t => t.IsComboGroup && t.ComboGroup.GroupId == gid);
                        return groupPackage as ShowOrderComboGroupVM;
                    }, ComboCouponSetMeals);
                if (result == SetCouponResultEnum.SUCCESS)
                    isSuccess = true;
                if (Container != null)
                {
                    // The progress call is started without awaiting it, so the result messages
                    // below can appear while it is still running.
                    _ = Container.LoadingCallProcess(OrderHelper.ComboCouponProgress);
                }
                if (result == SetCouponResultEnum.FAIL)
                    await Container.AlertDialog.ShowErrorMessage("使用该优惠券失败", "异常");
                else if (result == SetCouponResultEnum.INPROGRESS)
                    await Container.AlertDialog.ShowErrorMessage("请选完所有限制必选项", "异常");
                else if (result == SetCouponResultEnum.ALLEMPTY)
                    await Container.AlertDialog.ShowErrorMessage("此优惠券无可用菜品", "优惠券不可用");
                // The list is reloaded for every result, including failures, and the handler
                // returns true.
                await RefreshOrderDishes();
                return true;
            }
            async Task<bool> RechargeDeposit()
            {
                // Deposit orders succeed when the current consumption is the selected deposit.
                // Buffet orders succeed when any buffet meal order matches the selected
                // BuffetOrderId. Any other business logic leaves isSuccess unchanged.
                if (opeationEventArg.BusinessLogic.GetType() == typeof(DepositBusinessLogic))
                {
                    isSuccess = Service.OrderLogic.Consumption.Id == (Container.SelectedObject as DepositOrderListViewModel).Id;
                }
                else if (opeationEventArg.BusinessLogic.GetType() == typeof(BuffetBusinessLogic))
                {
                    isSuccess = (Service as BuffetBusinessLogic).BuffetConsumptionCache.BuffetMealOrders.Exists(t => t.Id == (Container.SelectedObject as DepositOrderListViewModel).BuffetOrderId);
                }
                return true;
            }

            // Edits a merged dish through HandleOrder after the CanModify check, with the same
            // success rule as the combo handlers.
            async Task<bool> OrderCombinationMergerResultItem()
            {
                if (!orderDish.CanModify)
                {
                    await Container.AlertDialog.ShowAutoClosedConfirmMessage("此菜品已点,不可修改", "错误");
                    return false;
                }
                bool b = await orderDish.HandleOrder();
                if (b)
                    isSuccess = false == await Service.OrderLogic.Consumption.Validate();
                return b;
            }
            async Task<bool> JumpToCurDish()
            {
                // The handler is optional. isSuccess is set to true even when no handler is
                // registered.
                if (DishDisplayEventHandler != null) await DishDisplayEventHandler(Container);
                isSuccess = true;
                return true;
            }
            switch (opeationEventArg.EventType)
            {
                case OrderOpeationEventType.OneKeyOrderDish:
                    {
                        return await OneKeyOrderDish();
                    }
                case OrderOpeationEventType.EndOrderAllDish:
                    {
                        return await HandleCouponOrderDish();
                    }
                case OrderOpeationEventType.DiscountOrder:
                    {
                        return await DiscountOrder();
                    }
                case OrderOpeationEventType.OrderSingleDish:
                    {
                        return await OrderSingleDishItem();
                    }
                case OrderOpeationEventType.AddNotSingleDish:
                    {
                        //修改未下单数量
                        return await HandelNotOrderSingleDishItem();
                    }
                case OrderOpeationEventType.OrderCombination:

                    {
                        return await OrderCombinationDishItem();
                    }
                case OrderOpeationEventType.OrderPackage:
                    {
                        return await OrderPackageDishItem();
                    }
                case OrderOpeationEventType.OneKeyOrderAllDish:
                    {
                        return await OneKeyOrderAllDish();
                    }
                case OrderOpeationEventType.SetCouponMeal:
                    {
                        return await HandleCoupon();
                    }
                case OrderOpeationEventType.RechargeDeposit:
                    {
                        //充值与退款
                        return await RechargeDeposit();
                    }
                case OrderOpeationEventType.DistillOrderDish:
                    {
                        return await OrderCombinationMergerResultItem();
                    }
                case OrderOpeationEventType.JumpToCurDish:
                    {
                        return await JumpToCurDish();
                    }
                // Event types without a case return true and change nothing.
                default:
                    return true;
            }
        }
    }
}
