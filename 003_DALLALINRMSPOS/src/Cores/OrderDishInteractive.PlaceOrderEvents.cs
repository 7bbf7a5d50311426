/*
 * Handles the order-page operations of a partial class: placing full-service and snack orders,
 * hanging and fetching snack orders, the dine-in/take-out switch and print toggles, kitchen
 * reprints and notices, moving a dish to another table, sharing a table, deposits and prepare
 * amounts. Most handlers follow the same order: check the staff permission, show a dialog, return
 * quietly when it is closed with no result, call the Service, then refresh the dishes and set
 * isSuccess. The print toggles are fields that the full-service save reads when it builds its
 * parameters. The snack handlers clear Service after a save or hang so that the next load starts
 * from a new snack order.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Deposit;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.Snack;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Cores;

/// <summary>
/// 点餐页操作事件（ExecuteOpeation）：下单、存订单、挂单、堂食/外带、打印开关、补打厨单、转菜、拼桌、订金、押金、快餐人数
/// </summary>
public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
{
    #region 下单

    /// <summary>
    /// 正餐下单：有下单必点的菜品时先选择加购（关闭选择框则不下单），购物车菜品下单（按打印开关打印厨打单、客看单），
    /// 成功后由页面的 AfterExecute 关闭或重新加载点菜页
    /// </summary>
    private async Task OnStandSaveOrderEvent(OrderOpeationEventArg opeationEventArg)
    {
        // A failed permission check ends the handler silently, before any dialog or save.
        if (!await Container.RightVerifyPower(Role.PosOperateType.Order_SaveOrder))
        {
            return;
        }
        List<OrderItemData>? mustItems = null;
        // The must-order prompt appears only when this list is non-empty; an empty list goes
        // straight to saving with mustItems still null.
        var mustOrderItems = Service.GetMustOrderItemForSaveOrder();
        if (mustOrderItems.Count > 0)
        {
            // Closing the dialog returns null, which cancels the whole save rather than saving
            // without the must-order dishes.
            var mustResult = await Container.AlertDialog.ShowDialog<MustOrderItemSelectDialog, MustOrderItemSelectDialogResult>(new DialogCompOption
            {
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["MustItems"] = mustOrderItems,
                    ["OrderLogic"] = Service.OrderLogic
                }
            });
            if (mustResult == null)
            {
                return;
            }
            // Status 1：加购选中的必点菜品；Status 0：不加购直接下单
            if (mustResult.Status == 1)
            {
                // Any status other than 1 leaves mustItems null, so only the cart dishes are
                // saved.
                mustItems = mustResult.SelectItems;
            }
        }
        // A failed save has shown its error already: the page stays as it is
        var saved = await Container.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // PrintKitchenBill and PrintTableBill carry the current state of the two toggle
            // handlers below, so what is printed follows whatever the cashier last switched.
            await Service.StandartSaveOrder(new OrderDishParam
            {
                CheckSaleout = true,
                IsCrossDish = true,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                PrintKitBill = PrintKitchenBill,
                PrintTableBill = PrintTableBill,
                IsOrderDish = true
            }, mustItems);
            // The table refresh message is sent inside the loading block, after the save has
            // returned, so a save that throws never broadcasts a refresh.
            LocalData.LocalMessage.SendTableRefreshMsg();
            return true;
        }, "下单中..");
        if (!saved)
        {
            return;
        }
        // Sale-out data and isSuccess are updated only after a confirmed save.
        await RefreshDishSaleOutCacheData(true);
        isSuccess = true;
        // Without an AfterExecute callback the page stays open and only reloads its dishes.
        if (opeationEventArg.AfterExecute != null)
        {
            await opeationEventArg.AfterExecute("");
        }
        else
        {
            await RefreshOrderDishes();
        }
    }

    /// <summary>
    /// 快餐存订单：购物车菜品下单，订单放至订单中心，本机换一张新的快餐单
    /// </summary>
    private async Task OnSnackSaveOrderEvent()
    {
        if (!await Container.RightVerifyPower(Role.PosOperateType.Order_SaveOrder))
        {
            return;
        }
        // Passing true makes the saved order go to the order centre and shows the confirmation
        // message inside SaveSnackOrder.
        await SaveSnackOrder(true);
        await RefreshDishSaleOutCacheData();
        // 订单已放至订单中心：本机重新取快餐单
        this.Service = null;
        await this.AfterSettled();
    }

    /// <summary>
    /// 快餐下单（存订单）
    /// </summary>
    /// <param name="createNewOrder">true 时订单放至订单中心，本机下次取新的快餐单</param>
    public async Task SaveSnackOrder(bool createNewOrder = false)
    {
        // Snack orders are saved with a sale-out check, cross-dish ordering and kitchen bill
        // printing, and the current staff member is recorded as the operator.
        OrderDishParam param = new OrderDishParam
        {
            CheckSaleout = true,
            IsCrossDish = true,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            PrintKitBill = true,
            IsOrderDish = true
        };
        // If the save throws, the message and isSuccess below are skipped.
        await this.Service.SaveSnackOrder(param, createNewOrder);

        // When a new order is created, the message tells the cashier that the saved order has
        // been placed in the order centre.
        if (createNewOrder)
        {
            await this.Container.AlertDialog.ShowInfoMessage("下单成功，订单已放至订单中心！");
        }

        // isSuccess is set both for a plain save and for a save into the order centre.
        isSuccess = true;
    }

    #endregion

    #region 快餐挂单

    /// <summary>
    /// 快餐挂单：购物车有菜品时挂起当前快餐单的购物车（清空后本机重新加载快餐单）；购物车为空且有挂单（Arg 为页面的挂单数）时打开取单框
    /// </summary>
    private async Task OnSnackHangBillEvent(OrderOpeationEventArg opeationEventArg)
    {
        // A cart with dishes is always hung; the take-order dialog is reached only when the cart
        // is empty.
        if (Service.OrderLogic.HasShopCartItem)
        {
            // POS 快餐挂单（闪吃挂单的挂单类型为 10）
            await Service.SnackHangOrder(0, LocalData.CurrentStaffId, LocalData.CurrentStaffName);
            // After hanging, Service is cleared and settlement reset before the dishes reload, so
            // the page shows a new empty snack order.
            this.Service = null;
            await ResetSettle();
            await RefreshOrderDishes();
            await Container.AlertDialog.ShowInfoMessage("挂单成功");
            return;
        }
        // Only a boxed int counts; Arg 3 opens the take-order dialog, while a null or non-int Arg
        // gives 0 and raises the empty-cart message.
        var hangOrderCount = opeationEventArg.Arg is int count ? count : 0;
        if (hangOrderCount <= 0)
        {
            throw new MessageException("购物车没有菜品，无法挂单");
        }
        await Container.AlertDialog.ShowDialog<TakeSnakHangOrderDialog, DialogResult>(new DialogCompOption
        {
            Title = "取单",
            Size = Size.ExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["OnFetchHangOrder"] = new Func<TakeSnakHangOrderDialog, PosHangOrderInfo, Task>(OnFetchSnackHangOrder)
            }
        });
        // Dishes reload however the dialog was closed, so a fetched order appears on the page.
        await RefreshOrderDishes();
    }

    /// <summary>
    /// 取单：挂单的快餐单连同购物车菜品恢复为本设备的快餐单（当前的空快餐单取消），关闭取单框
    /// </summary>
    private async Task OnFetchSnackHangOrder(TakeSnakHangOrderDialog dialog, PosHangOrderInfo hangOrder)
    {
        // This check uses its own denial message, unlike the other handlers, which use the
        // default.
        if (!await Container.RightVerifyPower(Role.PosOperateType.TakeSnakHangOrder, 0, "您没有权限访问此资源,请联系管理员!"))
        {
            return;
        }
        await Container.Invoke(async () =>
        {
            // Any item that is not in the cart means this device's order already holds placed
            // dishes, so restoring is refused; an order with only cart dishes can be replaced.
            if (Service.OrderLogic.OrderItems.Any(t => !t.IsShopCart))
            {
                throw new MessageException("当前设备订单已存在下单商品，无法操作");
            }
            // The restore is tied to this client and terminal, and the dialog closes only after it
            // returns without throwing.
            await Service.ReStoreFromHangOrder(hangOrder.Id, SecurityUtil.ClientId, LocalData.TerminalId);
            await dialog.Close();
        });
    }

    #endregion

    #region 堂食/外带、打印开关、快餐人数

    /// <summary>
    /// 快餐堂食/外带切换：改为外带时购物车菜品加上各自的打包盒，改为堂食时移除购物车的全部打包盒
    /// </summary>
    private async Task OnOrderTakeOutEvent()
    {
        // The new type is the opposite of the current one: TAKE_OUT becomes dine-in (false), any
        // other type becomes take-out (true).
        var isTakeOut = Service.OrderLogic.MainOrder.Order.OrderType != OrderType.TAKE_OUT;
        await Service.SnackSetOrderTakeOut(isTakeOut);
        if (isTakeOut)
        {
            // 同一打包盒键只取一次，后面的菜品覆盖前面的
            var boxes = new Dictionary<string, OrderItemData>();
            // Empty packing rows and dishes already ordered are skipped, so boxes are added only
            // for cart dishes.
            foreach (var item in Service.OrderLogic.GetShowItems().Where(t => !t.IsEmptyPacking && t.Item.IsShopCart))
            {
                foreach (var box in GetPackingBoxes(item))
                {
                    // Each key is kept once; if two dishes both give box key A, the later dish's
                    // box replaces the earlier one.
                    boxes[box.Key] = box.Value;
                }
            }
            // When no cart dish yields a box, no packing call is made.
            if (boxes.Count > 0)
            {
                await Service.SetAllShopCartPackingBox(boxes);
            }
        }
        else
        {
            // Going back to dine-in removes every cart packing box, whatever added it.
            await Service.RemoveAllShopCartPackingBox();
        }
        await RefreshOrderDishes();
        isSuccess = true;
    }

    /// <summary>
    /// 切换下单时是否打印后厨出品（厨打单）
    /// </summary>
    private void OnChangePrintKitchenBillEvent()
    {
        // Only the flag and the rendered state change here; the value is used at the next
        // full-service save.
        PrintKitchenBill = !PrintKitchenBill;
        DishInteractive.ContainerStateHasChanged();
    }

    /// <summary>
    /// 切换下单时是否打印顾客小票（客看单）
    /// </summary>
    private void OnChangePrintTableBillEvent()
    {
        // Like the kitchen toggle, this takes effect only at the next full-service save.
        PrintTableBill = !PrintTableBill;
        DishInteractive.ContainerStateHasChanged();
    }

    /// <summary>
    /// 快餐修改用餐人数
    /// </summary>
    private async Task OnSnackChangePeopleNumEvent()
    {
        // The current people count is offered as the default value, with 1 passed as the minimum.
        var peopleNum = await Container.AlertDialog.ShowDialog<InputIntNumDialog, int>(new DialogCompOption
        {
            Title = "",
            Size = Size.ExtraLarge,
            ComponentParamters = new Dictionary<string, object?>
            {
                [nameof(InputIntNumDialog.Title)] = "用餐人数",
                [nameof(InputIntNumDialog.InputLabel)] = "人数",
                [nameof(InputIntNumDialog.MinValue)] = "1",
                [nameof(InputIntNumDialog.DefauleValue)] = Service.OrderLogic.MainOrder.Order.PeopleNum
            }
        });
        // 关闭输入框（0）时不修改
        if (peopleNum > 0)
        {
            // Any positive value is applied, including one equal to the current count.
            await OnChangeSnackPeopleNumInternal(peopleNum);
        }
    }

    #endregion

    #region 补打厨单

    /// <summary>
    /// 补打所选菜品的厨打单：选择厨总单/厨分单后补打
    /// </summary>
    private async Task OnRePrintKitBillEvent()
    {
        // The selection is copied to a local first, so the dialog and the reprint below use the
        // same list even if the field is reassigned while awaiting.
        var selectItems = items;
        if (!await Container.RightVerifyPower(Role.PosOperateType.补打厨打小票))
        {
            return;
        }
        // The dialog returns a nullable pair of flags; null means it was closed and nothing is
        // printed.
        var result = await Container.AlertDialog.ShowDialog<RePrintKitBillDialog, (bool canPrintTotalBill, bool canPrintSingleBill)?>(new DialogCompOption
        {
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["Items"] = selectItems
            }
        });
        if (result != null)
        {
            // 厨总单为整单（IsEntire），厨分单为按单品（IsByType）
            await RepairPrintKitBillAllAsync(result, selectItems);
        }
    }

    #endregion

    #region 出品通知

    /// <summary>
    /// 单品出品通知：为所选已下单菜品选择通知内容，发送到后厨
    /// </summary>
    private async Task OnItemKitNoticeEvent()
    {
        // The selection is taken once so the dialog and the notice refer to the same dishes.
        var selectItems = items;
        var result = await Container.AlertDialog.ShowDialog<SendItemKitNoticeDialog, PrintItemKitNoticeParamVModel>(new DialogCompOption
        {
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["OrderItems"] = selectItems
            }
        });
        if (result != null)
        {
            // Dishes are identified to the notice by their GroupUniFlag values, one per selected
            // row.
            await Service.PrintItemKitNotice(selectItems.Select(t => t.GroupUniFlag).ToList(), result);
            await Container.AlertDialog.ShowInfoMessage("通知已发送");
        }
    }

    /// <summary>
    /// 整单出品通知：选择通知内容，整单发送到后厨
    /// </summary>
    private async Task OnOrderKitNoticeEvent()
    {
        // No parameters are passed: the notice covers the whole order.
        var result = await Container.AlertDialog.ShowDialog<SendOrderKitNoticeDialog, PrintOrderKitNoticeParamVModel>(new DialogCompOption
        {
            Size = Size.Large
        });
        if (result != null)
        {
            // The notice is sent only when the dialog returns a value, and the confirmation
            // follows a send that did not throw.
            await Service.PrintOrderKitNotice(result);
            await Container.AlertDialog.ShowInfoMessage("通知已发送");
        }
    }

    #endregion

    #region 转菜

    /// <summary>
    /// 菜品转台：所选已下单菜品转到选择的桌台（当前订单的桌台不可选）
    /// </summary>
    private async Task OnChangeItemOrderEvent()
    {
        // The single selected dish is checked before any dialog opens, so a cart dish never
        // reaches the table picker.
        var dish = item;
        if (dish.Item.IsShopCart)
        {
            throw new MessageException("购物车中的菜品不能转菜");
        }
        // The dish name goes into the dialog title so the cashier can see which dish is being
        // moved.
        var table = await SelectOtherTable($"菜品转台-{dish.Item.ItemName}");
        if (table != null)
        {
            await ItemSwitchOrder(dish, table.OrderId, table);
            // The table refresh message is sent only after a table was chosen and the switch
            // returned without throwing.
            LocalData.LocalMessage.SendTableRefreshMsg();
        }
    }

    /// <summary>
    /// 选择一个其他桌台（单选，本单的桌台不可选）；取消时为 null
    /// </summary>
    private async Task<TableOrderVModel?> SelectOtherTable(string title)
    {
        // Every order of the current consumption is locked, so none of this bill's own tables can
        // be chosen as the target.
        var tables = await Container.AlertDialog.ShowDialog<SelectTableDialog, List<TableOrderVModel>>(new DialogCompOption
        {
            Title = "",
            FullScreen = true,
            Size = Size.ExtraExtraLarge,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object?>
            {
                [nameof(SelectTableDialog.Title)] = title,
                [nameof(SelectTableDialog.Multiple)] = false,
                [nameof(SelectTableDialog.LockOrderTitle)] = "",
                [nameof(SelectTableDialog.LockOrderIds)] = Service.OrderLogic.Orders.Select(t => t.Order.Id).ToList()
            }
        });
        // Single selection gives at most one table; a closed dialog gives null, which callers read
        // as cancel.
        return tables?.FirstOrDefault();
    }

    /// <summary>
    /// 将菜品转到指定订单(POS端)
    /// </summary>
    /// <param name="item">菜品</param>
    /// <param name="orderId">目标订单Id</param>
    /// <param name="selectedTable">目标桌台</param>
    /// <returns></returns>
    public async Task ItemSwitchOrder(ShowOrderItemVModel item, long orderId, TableOrderVModel selectedTable)
    {
        // Only the first original item behind the displayed row is moved, even if the row
        // groups several originals. The target table is sent alongside the order id.
        ItemSwitchOrderParam switchPara = new()
        {
            AimOrderId = orderId,
            AuthId = LocalData.AuthStaffId,
            AuthName = LocalData.AuthStaffName,
            OperatorId = LocalData.CurrentStaffId,
            OperatorName = LocalData.CurrentStaffName,
            OrderItemIds = [item.FirstOriginItem.Id],
            AimTableId = selectedTable.TableId
        };

        // A failure here throws before the refresh, leaving isSuccess untouched.
        await this.Service.ItemSwitchOrder(switchPara);

        // Dishes are reloaded so the moved item leaves this page's list.
        await this.RefreshOrderDishes();

        isSuccess = true;
    }

    #endregion

    #region 拼桌

    /// <summary>
    /// 拼桌：在当前桌台再开一张订单，开台成功后页面以新订单Id关闭点菜页（AfterExecute）
    /// </summary>
    private async Task OnTableShareOrderEvent(OrderOpeationEventArg opeationEventArg)
    {
        // Table sharing is gated by the FleaMarketSessions permission.
        if (!await Container.RightVerifyPower(Role.PosOperateType.FleaMarketSessions))
        {
            return;
        }
        var order = Service.OrderLogic.MainOrder.Order;
        // The table is found first by the current order id, then by the order's table id; if
        // AllTables is null or neither matches, a message is raised instead.
        var table = TableOrderDataManager.AllTables?.FirstOrDefault(t => t.OrderId == order.Id)
            ?? TableOrderDataManager.AllTables?.FirstOrDefault(t => t.TableId == order.TableId)
            ?? throw new MessageException("未找到当前桌台");
        // TableShare opens an additional order on the same table; a null result means opening was
        // cancelled or failed, and nothing else happens.
        var openTableResult = await UIHelper.InternalBeginOpenTable(Container.AlertDialog, table, new InternalBeginOpenTableParam { TableShare = true });
        if (openTableResult == null)
        {
            return;
        }
        isSuccess = true;
        LocalData.LocalMessage.SendTableRefreshMsg();
        if (opeationEventArg.AfterExecute != null)
        {
            // The new order's id is passed as a string so the page can close or move to that
            // order.
            await opeationEventArg.AfterExecute(openTableResult.OrderId.ToString());
        }
    }

    #endregion

    #region 订金、押金

    /// <summary>
    /// 收取订金：Arg 为订金类型，收款页带入当前消费单（单号、桌台），收取的订金记到当前消费单（结账时可用订金支付）后刷新
    /// </summary>
    private async Task OnDepositEvent(OrderOpeationEventArg opeationEventArg)
    {
        if (!await Container.RightVerifyPower(Role.PosOperateType.收取订金))
        {
            return;
        }
        // The consumption is read before the dialog opens, so its id, serial number and table
        // names are the ones shown on entry.
        var consumption = Service.OrderLogic.Consumption;
        var result = await Container.AlertDialog.ShowDialog<DepositIndexDialog, DepositOrderResponseModel>(new DialogCompOption
        {
            Title = "",
            FullScreen = true,
            Size = Size.ExtraExtraLarge,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object?>
            {
                [nameof(DepositIndexDialog.InitData)] = new DepositInitVModel
                {
                    ConsumptionId = consumption.Id,
                    ConsumptionSerial = consumption.SerialNumber,
                    TableNames = consumption.TableNames,
                    DepositType = opeationEventArg.Arg is DepositType depositType ? depositType : DepositType.定金
                },
                [nameof(DepositIndexDialog.CheckCustomerInfo)] = true,
                [nameof(DepositIndexDialog.OnlyPayDeposit)] = true
            }
        });
        // A closed dialog records nothing; only a returned deposit is linked to this consumption.
        if (result != null)
        {
            // Every field comes from the dialog's result except the operator, which is the current
            // staff member.
            await Service.CreateConsumptionDeposit(new CreateConsumptionDepositParamVModel
            {
                CustomerName = result.CustomerName,
                CustomerPhone = result.CustomerPhone,
                DepositOrderId = result.BusinessId,
                DepositType = result.DepositType,
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                PaymentName = result.PaymentName,
                RemainAmount = result.RemainAmount,
                SerialNumber = result.BusinessNumber,
                TotalAmount = result.TotalAmount,
                DepositCreateTime = result.DepositCreateTime
            });
            // The consumption service is refreshed before the dishes, so the reloaded page
            // includes the new deposit.
            await RefreshConsumptionService();
            await RefreshOrderDishes();
        }
    }

    /// <summary>
    /// 押金：每张订单开启/关闭押金、修改押金金额
    /// </summary>
    private async Task OnPrepareAmountEvent()
    {
        // Each callback makes its change and then returns Service.OrderLogic, so the dialog can
        // re-render from the logic after each edit.
        await Container.AlertDialog.ShowDialog<PrepareAmountDialog, DialogResult>(new DialogCompOption
        {
            Title = "押金",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object?>
            {
                ["OrderLogic"] = Service.OrderLogic,
                ["OnCreateOrderFee"] = new Func<OrderFeeData, Task<ConsumptionLogic>>(async fee =>
                {
                    await CreatePrepareAmountServiceFee(fee);
                    return Service.OrderLogic;
                }),
                ["OnCancelOrderFee"] = new Func<long, Task<ConsumptionLogic>>(async feeId =>
                {
                    await ClearOrderServiceFee(feeId);
                    return Service.OrderLogic;
                }),
                ["OnChangeServiceFeeAmount"] = new Func<long, ChangeServiceFeeParamVModel, Task<ConsumptionLogic>>(async (feeId, param) => (await ChangeServiceFee(feeId, param))!)
            }
        });
        // Dishes reload once when the dialog closes, covering all fee changes made inside it.
        await RefreshOrderDishes();
    }

    #endregion
}
