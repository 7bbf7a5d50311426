/*
 * Handles table-card actions on the dining-table page. DbTableClick and TableClick store the table
 * and the isDbClick flag in shared fields before OnTableClick runs, often through a shared
 * debouncer. OnTableClick then decides whether to show the detail panel, open or clear the table,
 * or go to the order-dish or settle page. ExecuteOrderFunc dispatches per-order actions behind the
 * isBusinessing flag, which callers already inside a busy section must clear before calling it.
 * Order operations run through RefreshOrderForExecuteEvent, which pauses automatic queries and
 * then queries manually. Changing tables uses a two-step selection dialog, then the consumption
 * service, then several refreshes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.DebounceThrottle;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Enums.Config;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Booking;
using System.Linq;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public partial class DiningTablePage : BasePage, IOrderDishInteractive
{
    /// <summary>
    /// Stores the table and sets isDbClick before the debounced call, because OnTableClick takes no
    /// arguments and reads both fields only when it runs. It therefore sees whatever the latest
    /// caller stored.
    /// </summary>
    private async Task DbTableClick(TableOrderVModel table)
    {
        clickTable = table;
        isDbClick = true;
        await tableClickDebounce.ExecuteAsync(OnTableClick);
    }
    private async Task OnTableClick()
    {
        // Takes a local copy of the shared field, so later writes to clickTable (the recursive
        // calls below or new clicks) don't change the table this run works on.
        var table = clickTable;
        // A table with several shared orders never reaches the open, clear or navigate logic
        // below. After the picker it returns, and with isDbClick set it returns without doing
        // anything.
        if (table.HasShareOrder)
        {
            if (!isDbClick)
            {
                var comResult = await AlertDialog.ShowDialog<SelectTableShareOrderDialog, SelectTableShareOrderDialogResult>(new DialogCompOption()
                {
                    Title = "选择桌台",
                    IsKeyboard = true,
                    Size = Size.Large,
                    IsBackdrop = true,
                    ComponentParamters = new() { { "Tables", table.TableShareOrders }, { "TableCardInfo", tableCardInfo } , { "EnabledLongPress",true} }
                });
                // On a null picker result nothing runs.
                if (comResult is not null)
                {
                    // Choosing a table re-enters OnTableClick as a plain click for that table.
                    // TableLongPress re-enters with isDbClick true, so the table is handled as if
                    // it came through DbTableClick. The remaining action types act on the chosen
                    // order directly, without re-entering.
                    if (comResult.ActionType == TableCardActionType.Table)
                    {
                        clickTable = comResult.Table;
                        isDbClick = false;
                        await OnTableClick();
                    }
                    else if (comResult.ActionType == TableCardActionType.TableLongPress)
                    {
                        clickTable = comResult.Table;
                        isDbClick = true;
                        await OnTableClick();
                    }
                    else if (comResult.ActionType == TableCardActionType.OrderPrintBill)
                    {
                        await OnPrintTableBill(comResult.Table);
                    }
                    else if (comResult.ActionType == TableCardActionType.OrderPrintPreSettleBill)
                    {
                        await OnPrintPreSettleBill(comResult.Table);
                    }
                    else if (comResult.ActionType == TableCardActionType.OrderSwitchTable)
                    {
                        await OnSwitchTable(comResult.Table);
                    }
                    else if (comResult.ActionType == TableCardActionType.OrderMergeTable)
                    {
                        await OnMergeOrder(comResult.Table);
                    }
                    else if (comResult.ActionType == TableCardActionType.OrderTableShare)
                    {
                        await OnTableShare(comResult.Table);
                    }
                }
            }
            return;
        }
        // Clicks during another operation are dropped, except while the detail panel is shown.
        // That lets a click retarget the panel even when isBusinessing is set.
        if (isBusinessing && !showOrderDetail)
        {
            return;
        }
        isBusinessing = true;
        try
        {
            await Invoke(async () =>
            {
                var tableStatus = LocalBusiness.GetTableStatus(table);
                // Detail modes. Example at SelectOnly: a plain click on an occupied table with
                // items refreshes the panel and stops. The DbTableClick path refreshes the panel,
                // then falls through, hides it and goes to the order-dish or settle page.
                if (this.showTablePageDetailStatus >= (int)TablePageDetailStatus.SelectOnly)
                {
                    // At exactly SelectOnly the panel appears only for a non-empty table with
                    // items whose status is not Clean. Empty, itemless and Clean tables skip the
                    // panel and go straight to open or clear below.
                    if (this.showTablePageDetailStatus == (int)TablePageDetailStatus.SelectOnly)
                    {
                        if (!table.IsEmpty && !table.CurrentOrderItems.IsNullOrEmpty() && tableStatus != BillTableStatusType.Clean)
                        {
                            this.showOrderDetail = true;
                            await (this.detailComp?.Refresh(table) ?? Task.CompletedTask);

                            if (!table.IsEmpty && !isDbClick)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Above SelectOnly the panel is refreshed for every table. Only an
                        // occupied table with items stops on a plain click, so a single click on
                        // an empty table still shows the panel and then opens the table.
                        this.showOrderDetail = true;
                        await (this.detailComp?.Refresh(table) ?? Task.CompletedTask);
                        if (!table.IsEmpty && !table.CurrentOrderItems.IsNullOrEmpty() && !isDbClick)
                        {
                            return;
                        }
                    }
                }
                // Any path that reaches here hides the panel before acting on the table.
                this.showOrderDetail = false;
                if (table.OrderId > 0 && (tableStatus == BillTableStatusType.Eating || tableStatus == BillTableStatusType.AwaitPay))
                {
                    if (table == null) return;
                    // Destination choice. Example: order Eating, no cart item, items present,
                    // OrderedTableDefaultPage 1 gives the settle page, while 0 gives the
                    // order-dish page. An AwaitPay order always goes to settle. Eating with no
                    // items always goes to order-dish. A table that already has a cart item goes
                    // to order-dish unless the order is AwaitPay.
                    var showShopCartItemsPage = false;
                    if (!table.HasShopCartItem)
                    {
                        showShopCartItemsPage = localConfig.OrderedTableDefaultPage == 1;
                    }
                    if (table.CurrentOrder.OrderStatus == DiningOrderStatus.AwaitPay)
                    {
                        showShopCartItemsPage = true;
                    }
                    else if (table.CurrentOrderItems.IsNullOrEmpty())
                    {
                        showShopCartItemsPage = false;
                    }

                    // Cleared first because ExecuteOrderFunc returns at once while isBusinessing
                    // is true; the finally block below clears it again.
                    isBusinessing = false;
                    if (showShopCartItemsPage)
                    {
                        await ExecuteOrderFunc(new ExecuteTablePageOrderFuncParam
                        {
                            FuncType = TableOrderDetailFuncType.ToSettlePage,
                            TableFlag = table.SignFlag
                        });
                    }
                    else
                    {
                        await ExecuteOrderFunc(new ExecuteTablePageOrderFuncParam
                        {
                            FuncType = TableOrderDetailFuncType.ToOrderDishPage,
                            TableFlag = table.SignFlag
                        });
                    }
                }
                else
                {
                    // Order id zero with Empty status opens the table, and Clean status clears it
                    // whatever the order id. Any other combination does nothing here.
                    if (table.OrderId == 0 && tableStatus == BillTableStatusType.Empty)
                    {
                        // 开台
                        await OpenTable(table);
                    }
                    else if (tableStatus == BillTableStatusType.Clean)
                    {
                        await ClearTable(table);
                    }
                }
                // Records the handled order in LocalData; tables without an order leave the
                // previous value in place.
                if (table.OrderId > 0)
                {
                    LocalData.TablePageSelectOrderId = table.OrderId;
                }
            });
        }
        finally
        {
            isBusinessing = false;
        }
    }

    /// <summary>
    /// 为了事件执行，刷新订单，关闭后台自动查询
    /// </summary>
    /// <param name="func"></param>
    /// <returns></returns>
    private async Task RefreshOrderForExecuteEvent(Func<Task<bool>> func)
    {
        // The flag is restored in finally even when func throws, so a failure doesn't leave
        // automatic queries off. The manual query runs only when func returns true, never after an
        // exception.
        TableOrderDataManager.SkipAutoQuery = true;
        try
        {
            if (await func.Invoke())
            {
                await TableOrderDataManager.ManaulQuery();
            }
        }
        finally
        {
            TableOrderDataManager.SkipAutoQuery = false;
        }
    }
    /// <summary>
    /// The flags travel in Tag. The ToOrderDishPage branch of ExecuteOrderFunc reads them back with
    /// an as-cast and passes them to StandardOrderDish as the prepare-pay and group-coupon
    /// arguments.
    /// </summary>
    private async Task AfterOpenTableToOrderDish(TableOrderVModel table, bool isDeposit = false, bool checkGroupCoupon = false)
    {
        await ExecuteOrderFunc(new ExecuteTablePageOrderFuncParam
        {
            FuncType = TableOrderDetailFuncType.ToOrderDishPage,
            TableFlag = table.SignFlag,
            IsFromOpenTable = true,
            Tag = new OpenTableToOrderDishParamVModel
            {
                IsGroupCouponOrderDish = checkGroupCoupon,
                PreparePay = isDeposit,
            }
        });
    }

    /// <summary>
    /// Empty tables, tables without order items, and detail status 2 run OnTableClick at once as
    /// plain clicks. Only occupied tables with items go through the debouncer that DbTableClick
    /// also uses.
    /// </summary>
    private async Task TableClick(TableOrderVModel table)
    {
        await Invoke(async () =>
        {
            if (table.IsEmpty || table.CurrentOrderItems.IsNullOrEmpty() || showTablePageDetailStatus == 2)
            {
                clickTable = table;
                isDbClick = false;
                await OnTableClick();
                return;
            }
            clickTable = table;
            isDbClick = false;
            await tableClickDebounce.ExecuteAsync(OnTableClick);
        });

    }

    /// <summary>
    /// Resolves the table by SignFlag in the current allTables, so the action works on the object
    /// from the latest query. An unknown flag shows an error and does nothing else.
    /// </summary>
    private async Task ExecuteOrderFunc(ExecuteTablePageOrderFuncParam param)
    {
        var table = allTables.FirstOrDefault(t => t.SignFlag.Equals(param.TableFlag));
        if (table is null)
        {
            await AlertDialog.ShowErrorMessage("操作的桌台状态错误");
            return;
        }
        // The panel is hidden even when the busy guard then drops the call.
        showOrderDetail = false;
        if (isBusinessing)
        {
            return;
        }
        isBusinessing = true;
        // The finallyAction clears isBusinessing on every exit, including the early returns after
        // a declined unlock prompt.
        await Invoke(async () =>
        {
            switch (param.FuncType)
            {
                case TableOrderDetailFuncType.ToOrderDishPage:
                    // The order is locked by a different staff member. Only a DialogResult.Yes
                    // answer continues; any other answer leaves the order untouched.
                    if (table.CurrentOrder.LockStatus == 1 && table.CurrentOrder.LastLockStaffId != LocalData.CurrentStaffId)
                    {
                        var verifyStaffName = DataCache.Instance.GetStaffDisplayNameById(table.CurrentOrder.LastLockStaffId);
                        if (await AlertDialog.ShowConfirm($"桌台已被{verifyStaffName}锁定，确定要解锁吗？", "操作提示", true, true, Size.Small, "确认", "取消") != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                    // A null Tag or one of another type gives false for both flags. That happens
                    // for every call not built by AfterOpenTableToOrderDish.
                    var orderDishParam = param.Tag as OpenTableToOrderDishParamVModel;
                    await UIHelper.StandardOrderDish(AlertDialog, table.CurrentOrder, false, orderDishParam?.PreparePay ?? false, orderDishParam?.IsGroupCouponOrderDish ?? false);
                    await TableOrderDataManager.ManaulQuery();
                    break;
                case TableOrderDetailFuncType.ToSettlePage:
                    // Uses the same lock check as the order-dish branch. The only difference in
                    // the call that follows is true as StandardOrderDish's third argument, where
                    // the order-dish branch passes false.
                    if (table.CurrentOrder.LockStatus == 1 && table.CurrentOrder.LastLockStaffId != LocalData.CurrentStaffId)
                    {
                        var verifyStaffName = DataCache.Instance.GetStaffDisplayNameById(table.CurrentOrder.LastLockStaffId);
                        if (await AlertDialog.ShowConfirm($"桌台已被{verifyStaffName}锁定，确定要解锁吗？", "操作提示", true, true, Size.Small, "确认", "取消") != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                    await UIHelper.StandardOrderDish(AlertDialog, table.CurrentOrder, true);
                    await TableOrderDataManager.ManaulQuery();
                    break;
                case TableOrderDetailFuncType.SwitTable:
                    await OnSwitchTable(table);
                    break;
                case TableOrderDetailFuncType.ShareTable:
                    await OnTableShare(table);
                    break;
                case TableOrderDetailFuncType.PrintTableBill:
                    await OnPrintTableBill(table);
                    break;
                case TableOrderDetailFuncType.PrintPreSetteBill:
                    await OnPrintPreSettleBill(table);
                    break;
                case TableOrderDetailFuncType.MergeOrder:
                    await OnMergeOrder(table);
                    break;
                case TableOrderDetailFuncType.PreSetted:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.OrderPreSettle);
                    break;
                case TableOrderDetailFuncType.MemberLogin:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.MemberLogin);
                    break;
                case TableOrderDetailFuncType.ChangeTableOrder:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.StandartChangeOrderInfo);
                    break;
                case TableOrderDetailFuncType.LocalTable:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.LockOrder);
                    break;
                case TableOrderDetailFuncType.Repeal:
                    // Repeal forwards param.Tag as the operation argument. CollectDeposit below
                    // always passes DepositType.Cash, and the other operations pass no argument.
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.CancelOrder, param.Tag);
                    break;
                case TableOrderDetailFuncType.BatchStartCooking:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.BatchItemsCallUp);
                    break;
                case TableOrderDetailFuncType.BatchUrgeDish:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.ReminderBatchItems);
                    break;
                case TableOrderDetailFuncType.CollectDeposit:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.Deposit, DepositType.Cash);
                    break;
                case TableOrderDetailFuncType.SystemLog:
                    await ExecuteOrderOpeation(table, OrderOpeationEventType.OrderOperationLog);
                    break;
            }
        },
        //失败回调函数，不进行提示
        catchFunc: null,
        //执行完的回调函数，重置业务状态
        finallyAction: () =>
        {
            isBusinessing = false;
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Each operation runs inside RefreshOrderForExecuteEvent, and the lambda always returns true.
    /// A manual query therefore follows every operation that completes without throwing.
    /// </summary>
    private async Task ExecuteOrderOpeation(TableOrderVModel table, OrderOpeationEventType eventType, object arg = null)
    {
        await RefreshOrderForExecuteEvent(async () =>
        {
            if (eventType == OrderOpeationEventType.OrderPreSettle)
            {
                // needLock is decided before the pre-settle runs and only for an order still in
                // Eating status, with both TableLocking and AutoTableLockingSettings equal to 1.
                // Example: Eating, both settings 1, order still unlocked afterwards (LockStatus 0)
                // leads to a LockOrder call. An order that is already locked gets none.
                var needLock = false;
                if (table.CurrentOrder.OrderStatus == DiningOrderStatus.Eating)
                {
                    needLock = DataCache.Instance.OnlineConfig.TableLocking == 1 && DataCache.Instance.OnlineConfig.AutoTableLockingSettings == 1;
                }
                var oid = await PrepareOrderDishDialog(table);
                await oid.ExecuteOpeation(new OrderOpeationEventArg
                {
                    EventType = eventType,
                    Arg = arg
                });
                if (needLock && table.CurrentOrder.LockStatus == 0)
                {
                    // The lock goes through a second PrepareOrderDishDialog call rather than
                    // reusing the one from the pre-settle.
                    await (await PrepareOrderDishDialog(table)).ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.LockOrder });
                }
            }
            else
            {
                var oid = await PrepareOrderDishDialog(table);
                await oid.ExecuteOpeation(new OrderOpeationEventArg
                {
                    EventType = eventType,
                    Arg = arg
                });
            }
            return true;
        });
    }

    /// <summary>
    /// The parameterless overload always shows the success message.
    /// </summary>
    private async Task RefreshTables()
    {
        await RefreshTables(true);
    }

    /// <summary>
    /// The panel's table is captured before the query and matched afterwards by SignFlag in the
    /// requeried allTables, not by reference. If no table has that flag any more, the panel is left
    /// as it was.
    /// </summary>
    private Task RefreshTables(bool showMsg)
    {
        return InvokeInLoadingWithLoadingTimer(async () =>
        {
            TableOrderVModel? selectedTable = null;
            if (this.showTablePageDetailStatus > 0 && this.detailComp is not null)
            {
                selectedTable = detailComp?.Order;
            }
            await TableOrderDataManager.ManaulQuery();
            if (selectedTable is not null)
            {
                var refreshOrderTable = allTables.FirstOrDefault(t => t.SignFlag == selectedTable.SignFlag);
                if (refreshOrderTable is not null)
                {
                    await (detailComp?.Refresh(refreshOrderTable) ?? Task.CompletedTask);
                }
            }
            if (showMsg)
            {
                await AlertDialog.ShowInfoMessage($"刷新成功！");
            }
        });
    }

    private async Task OpenTable(TableOrderVModel table)
    {
        await BeginOpenTable(table);
    }
    /// <summary>
    /// The booking prompt applies only to empty tables with booking orders. A null result aborts.
    /// Action 2 raises a manual data-change notice and stops. Any other action continues to the
    /// permission check and the opening.
    /// </summary>
    private async Task BeginOpenTable(TableOrderVModel table)
    {
        if (table.IsEmpty && !table.BookOrders.IsNullOrEmpty())
        {
            var comResult = await AlertDialog.ShowDialog<TableBookOrderConfirmDialog, TableBookOrderConfirmDialogResult>(new DialogCompOption()
            {
                Title = "",
                Size = Size.Large,
                ComponentParamters = new() { { "Table", table } }
            });
            if (comResult is null)
            {
                return;
            }
            if (comResult.Action == 2)
            {
                TableOrderDataManager.OnManualDataChanged();
                return;
            }
        }
        if (!await RightVerifyPower(PosOperateType.OpenTable, 0))
        {
            return;
        }
        var openResult = await UIHelper.InternalBeginOpenTable(AlertDialog, table, new InternalBeginOpenTableParam());
        if (openResult is not null)
        {
            // The newly opened table is found by the returned OrderId. If none matches,
            // openTableData is null and the order-dish step below is skipped.
            var openTableData = allTables.FirstOrDefault(t => t.OrderId == openResult.OrderId);
            if (this.showTablePageDetailStatus >= (int)TablePageDetailStatus.SelectOnly)
            {
                this.clickTable = openTableData;
                showOrderDetail = true;
                await (this.detailComp?.Refresh(openTableData) ?? Task.CompletedTask);
            }
            if (openResult.AfterAction == OpenTableAfterAction.ToOrderItem || openResult.AfterAction == OpenTableAfterAction.ToOrderItemAndDeposit || openResult.AfterAction == OpenTableAfterAction.ToOrderItemAndCheckGroupCoupon)
            {
                // Cleared because this runs inside OnTableClick's busy section, and
                // ExecuteOrderFunc would otherwise return without navigating.
                this.isBusinessing = false;
                if (openTableData is not null)
                {
                    // Example: ToOrderItemAndDeposit passes isDeposit true and checkGroupCoupon
                    // false. ToOrderItem passes both false.
                    await AfterOpenTableToOrderDish(openTableData, openResult.AfterAction == OpenTableAfterAction.ToOrderItemAndDeposit, openResult.AfterAction == OpenTableAfterAction.ToOrderItemAndCheckGroupCoupon);
                }
            }
        }
    }

    /// <summary>
    /// Permission comes first, then a confirmation naming the table and its order's creation time.
    /// Any answer but Yes stops before a consumption service is created.
    /// </summary>
    private async Task ClearTable(TableOrderVModel table)
    {
        await this.Invoke(async () =>
        {
            if (!await RightVerifyPower(PosOperateType.CleanTable, 0))
            {
                return;
            }
            if (await AlertDialog.ShowConfirm($"确认{table.TableName}在{table.CurrentOrder.CreatedOn.ToDateTimeString()}的订单已结账吗？", "确认清台", true, true) != DialogResult.Yes)
            {
                return;
            }
            // The service is built from the current order's ConsumptionId, so the clear applies to
            // that consumption.
            var consumptionService = await ConsumptionService.CreateConsumptionServiceFromShopCart(table.CurrentOrder.ConsumptionId);
            // Clearing marks the consumption's orders as cleared. The table shows as free after
            // the query below.
            await consumptionService.ClearTable();

            await TableOrderDataManager.ManaulQuery();
        });

    }

    /// <summary>
    /// The dialog result is ignored, so closing it has no effect on the page.
    /// </summary>
    private async Task ShowBookingOrders()
    {
        await AlertDialog.ShowDialog<ShopBookingOverviewDialog, DialogResult>(new DialogCompOption()
        {
            Title = "预订单列表",
            IsKeyboard = true,
            ShowHeaderCloseButton = true,
            ShowHeader = true,
            Size = Size.Large
        });
    }
    /// <summary>
    /// With null, step one gets an empty TwoStep1DefaultSelected, so no table is preselected.
    /// </summary>
    private async Task ChangeOrderTable()
    {
        await ChangeOrderTable(null);
    }
    private async Task ChangeOrderTable(TableOrderVModel originTable)
    {
        if (!await RightVerifyPower(PosOperateType.ChangeTable, 0))
        {
            return;
        }
        // Step one offers occupied tables whose order has GroupSerial 0 and is not Reserve. Step
        // two offers only empty tables.
        var result = await AlertDialog.ShowDialog<SelectTableDialog, List<TableOrderVModel>>(new DialogCompOption()
        {
            Title = "",
            FullScreen = true,
            Size = Size.ExtraExtraLarge,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new() {
                    {nameof(SelectTableDialog.Title),"换台"},
                    { nameof(SelectTableDialog.Multiple),true},
                    {nameof(SelectTableDialog.TwoStepMode),true},
                    {nameof(SelectTableDialog.LockOrderTitle),""},
                    {nameof(SelectTableDialog.TwoStep1TitleName),"待换桌台"},
                    {nameof(SelectTableDialog.TwoStep2TitleName),"换入桌台"},
                    {nameof(SelectTableDialog.TwoStep1DefaultSelected),originTable?.SignFlag??"" },//一步的已选择桌台
                    //两步中已有桌台是不可选的，将已有桌台也传递进去，用来判断
                    { nameof(SelectTableDialog.AllTables),allTables},
                    {nameof(SelectTableDialog.TwoStep1CanSelectSign),allTables.Where(t=>!t.IsEmpty&&t.CurrentOrder.GroupSerial==0&&t.CurrentOrder.OrderStatus!=DiningOrderStatus.Reserve).Select(t=>t.SignFlag).ToList() },
                    {nameof(SelectTableDialog.TwoStep2CanSelectSign),allTables.Where(t=>t.IsEmpty).Select(t=>t.SignFlag).ToList() },
                    {nameof(SelectTableDialog.BeforeConfirm),async(SelectTableDialog sender,List<TableOrderVModel> tableOrders)=>{
                        //验证是否满足要求才能直接换台
                        if(tableOrders.Count!=2)
                        {
                            // Returning without Close keeps the dialog open, so confirmation needs
                            // exactly two tables: source and target.
                            return;
                        }
                        // Warns when the source order holds any promo whose type is not
                        // TableLimit. Declining keeps the dialog open for another choice.
                        if(tableOrders[0].OrderLogic.ConsumptionPromos?.Any(t=>t.PromoType!=OrderPromoType.TableLimit)==true)
                        {
                            if(await AlertDialog.ShowConfirm("若当前订单已生效了\"不可用桌台\"的优惠，换台后可能导致优惠变化，是否继续？","换台优惠提醒",true,true,Size.Small,"继续换台","取消换台")!=DialogResult.Yes)
                            {
                                return;
                            }
                        }
                        await sender.Close(tableOrders);
                    } }
                }
        });
        // result[0] is the source whose consumption is changed, and result[1] supplies the target
        // TableId.
        if (!result.IsNullOrEmpty() && result.Count == 2)
        {
            var service = await ConsumptionService.CreateConsumptionServiceFromShopCart(result[0].CurrentOrder.ConsumptionId);
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await service.ChangeOrderTable(new ChangeOrderTableParamVModel()
                {
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    TableId = result[1].TableId,
                });
                await AlertDialog.ShowInfoMessage("换台成功");
                // After the change: RefreshTables(false) requeries and updates the detail panel
                // without a second message. Then another manual query runs, and a table refresh
                // message goes out through LocalMessage.
                await RefreshTables(false);
                await TableOrderDataManager.ManaulQuery();
                LocalData.LocalMessage.SendTableRefreshMsg();
            });
        }
    }
    /// <summary>
    /// Delegates to the overload with a null argument.
    /// </summary>
    private async Task MergeOrder()
    {
        await MergeOrder(null);
    }
}
