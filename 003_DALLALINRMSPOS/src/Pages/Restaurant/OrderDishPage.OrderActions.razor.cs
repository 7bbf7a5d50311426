/*
 * Drives the order-dish page: it loads and checks the order being settled, reads the dish list's
 * selection, saves orders, refreshes time-based service fees on a timer, works out which function
 * buttons are shown and enabled, and sends each button to an order operation. ResetSettle is the
 * (re)load entry point. It retries InitSettleData until consumptionService exists, fixes the
 * selected group table and the group-order options, refreshes the dishes, and then rejects an
 * order whose main order is no longer being eaten or pre-paid. Most actions do not change the
 * order here. They pass an OrderOpeationEventArg to orderDishInteractive.ExecuteOpeation,
 * sometimes with an AfterExecute callback that closes the page or reloads through ResetSettle.
 * compOrderDishList is the shared source of selected and all items, and the second screen gets the
 * order logic and the selected dish after loads and selection changes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalData;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.Business;
using Timer = System.Threading.Timer;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class OrderDishPage : BaseDialog<OrderDishPageResult>, IOrderDishInteractive
    {
        #region 初始化

        /// <summary>
        /// Loads the settlement data only when it is missing, so calling this while an order is
        /// already loaded does nothing. Callers that need a fresh load, such as the save paths
        /// below, clear the interactive service first and then call this.
        /// </summary>
        public async Task ResetSettle()
        {
            // The reload runs when either the service or its order logic is null. The retry loop
            // below, however, tests only the service itself.
            if (consumptionService == null || consumptionService.OrderLogic == null)
            {
                // Counts failed load attempts across loop passes, so that a persistent failure
                // ends with an error dialog instead of an endless retry.
                int errTimes = 0;
                await base.InvokeInLoading(async () =>
                {
                    // Each pass loads data, fixes up the selection and refreshes dishes. Any
                    // exception sends control to the catch, which waits and tries again.
                    while (consumptionService == null)
                    {
                        try
                        {
                            await InitSettleData();
                            //订单已经结算更新下主菜id
                            if (groupSelectedTableId == 0
                                || !consumptionService.OrderLogic.Orders.Any(t => t.Order.TableId == groupSelectedTableId))
                            {
                                // Falls back to the main table when no table is selected yet (0)
                                // or when the selected table no longer belongs to any order in the
                                // group. A merge or settlement can remove the previously chosen
                                // table.
                                groupSelectedTableId = consumptionService.OrderLogic.MainTableId;
                            }

                            //拼桌数据
                            if (consumptionService.OrderLogic.IsGroupOrder)
                            {
                                // Builds the group-order choices with the order id as a string
                                // value and the table's display name as text. SetSelectGroupOrder
                                // parses that value back to a long to find the order.
                                groupOrders = consumptionService.OrderLogic.Orders
                                .Select(t => new SelectedItem()
                                {
                                    Value = t.Order.Id.ToStr(),
                                    Text = t.Order.DisplayTableName
                                })
                                .ToList();
                            }
                            // Dishes are refreshed only after the group selection is settled, so
                            // the list reflects the table chosen above.
                            await RefreshDishData();

                            if (consumptionService != null)
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error($"获取订单错误！", ex);
                            await Task.Delay(1000);
                            // Post-increment check. Attempts 1 through 5 fail with errTimes at 0
                            // to 4 and retry after one second. On the sixth failure errTimes is 5,
                            // so the user sees the error and the page closes, roughly six seconds
                            // after the first failure.
                            if (errTimes++ >= 5)
                            {
                                await AlertDialog.ShowErrorMessage(ex.Message);
                                await Close();
                                return;
                            }
                        }
                    }
                    // Only a main order in the AlreadyEat or PrePay status may stay open here. Any
                    // other status is reported as already checked out and the page closes before
                    // the cart or second screen are touched.
                    if (consumptionService.OrderLogic.MainOrder.Order.OrderStatus != DiningOrderStatus.AlreadyEat
                        && consumptionService.OrderLogic.MainOrder.Order.OrderStatus != DiningOrderStatus.PrePay)
                    {
                        await AlertDialog.ShowErrorMessage($"订单已结账！");
                        await Close();
                        return;
                    }
                    if (consumptionService.OrderLogic.GetShopCartItems().Count > 0)
                    {
                        // A non-empty shopping cart switches the page to type 1.
                        // SaveOrderAndSettle overrides this with 2 after its reload.
                        orderDishInteractive.PageType = 1;
                    }
                    // Pushes the freshly loaded amounts and the current selection to the second
                    // screen so the customer display matches the reloaded order.
                    UIHelper.SendSecondScreenMsg(new SecondScreenMsgData()
                    {
                        AmountLogic = orderDishInteractive.Service?.OrderLogic,
                        SelectedDish = this.SelectedItem
                    });
                }, "订单加载中...");
            }
        }

        /// <summary>
        /// Handles a choice from the group-order selector. The string id is parsed to a long and
        /// matched against the loaded orders. An unknown id leaves the selection as it was but
        /// still triggers a re-render.
        /// </summary>
        private Task SetSelectGroupOrder(string orderId)
        {
            var groupOrder = consumptionService.OrderLogic.Orders.FirstOrDefault(t => t.Order.Id == orderId.ToLong());
            if (groupOrder != null)
            {
                groupSelectedTableId = groupOrder.Order.TableId;
                // Both the page's table id and the order logic's selected order are updated,
                // keeping the two in step for later operations.
                consumptionService.OrderLogic.SetSelectedOrderByOrderId(groupOrder.Order.Id);
            }
            StateHasChanged();
            return Task.CompletedTask;
        }
        #endregion

        #region 菜单操作



        /// <summary>
        /// Resolves the one dish an action should work on. The single selection wins. Otherwise
        /// exactly one multi-selected item is used. With zero or several multi-selected items it
        /// throws a MessageException, or returns null when throwErrMsg is false. Example: two
        /// ticked dishes with no single selection throws the default "select an item" message.
        /// </summary>
        public ShowOrderItemVModel? CheckIsEmptySelectedDish(bool throwErrMsg = true, string errMsg = "")
        {
            var dish = this.compOrderDishList.SelectedItem;
            if (dish == null)
            {
                var dishes = this.compOrderDishList.MultipleSelectedItems;
                if (dishes.Count == 1)
                {
                    dish = dishes.FirstOrDefault();
                }
                else if (throwErrMsg)
                {
                    // A blank errMsg falls back to the generic prompt, so callers pass a custom
                    // text only when the action needs a more specific message.
                    throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
                }
            }
            return dish;
        }
        /// <summary>
        /// Returns the multi-selection for batch actions. It throws when the selection is null or
        /// empty unless throwErrMsg is false, in which case that null or empty list is returned as
        /// is.
        /// </summary>
        public List<ShowOrderItemVModel> CheckIsEmptyMulptileSelectedItem(bool throwErrMsg = true, string errMsg = "")
        {
            var items = this.compOrderDishList.MultipleSelectedItems;
            if (items.IsNullOrEmpty()
               && throwErrMsg)
            {
                throw new MessageException(string.IsNullOrWhiteSpace(errMsg) ? "请选择要操作的商品" : errMsg);
            }
            return items;
        }

        /// <summary>
        /// 获取菜品点单数量
        /// </summary>
        private decimal GetDishOrderNums(GetDishOrderNumbersArg arg)
        {
            // Counts against the underlying Item of every listed dish. A missing list component or
            // dish collection becomes an empty list rather than a null argument.
            return OrderDishHelper.GetDishOrderNums(this.compOrderDishList?.Dishes?.Select(t => t.Item).ToList() ?? [], arg);
        }

        /// <summary>
        /// Saves the order through the shared operation pipeline. The AfterExecute callback decides
        /// afterwards whether the page closes or stays open for more ordering, based on the local
        /// IsStayInOrderPageAfterOrder setting.
        /// </summary>
        private async Task SaveOrder()
        {
            await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.StandSaveOrder,
                AfterExecute = async (p) =>
                {
                    if (!this.orderDishInteractive.LocalConfig.IsStayInOrderPageAfterOrder)
                    {
                        await this.Close();
                    }
                    else
                    {
                        // The service is cleared before ResetSettle because that method reloads
                        // only when consumptionService or its order logic is null. The dish list
                        // is then refreshed and a success notice shown.
                        this.orderDishInteractive.Service = null;
                        await ResetSettle();
                        await this.orderDishInteractive.RefreshOrderDishes();
                        await AlertDialog.ShowInfoMessage("下单成功");
                    }
                }
            });
        }


        /// <summary>
        /// Saves the order and then stays on the page in settlement mode. The reload runs before
        /// PageType is set to 2, so the value ResetSettle may have set (1 for a non-empty cart) is
        /// overwritten.
        /// </summary>
        private async Task SaveOrderAndSettle()
        {
            await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.StandSaveOrder,
                AfterExecute = async p =>
                {
                    this.orderDishInteractive.Service = null;
                    await ResetSettle();
                    await this.orderDishInteractive.RefreshOrderDishes();
                    this.orderDishInteractive.PageType = 2;
                }
            });
        }

        /// <summary>
        /// Tidies the search box after a dish has been ordered. Nothing happens when no keyword was
        /// entered.
        /// </summary>
        public async Task AfterOrderDish()
        {
            //清空搜索关键词
            if (!keyword.IsNullOrWhiteSpace())
            {
                // A setting of 1 clears the keyword. Any other value keeps it and selects all its
                // text, so the next typing replaces it and a repeat search stays one keystroke
                // away.
                if (this.orderDishInteractive.LocalConfig.IsDishSearchReset == 1)
                {
                    keyword = string.Empty;
                }
                else
                {
                    if (searchInput != null)
                    {
                        await searchInput.SelectAllTextAsync();
                    }
                }
            }
        }



        #endregion

        #region 辅助

        /// <summary>
        /// Starts a periodic refresh of time-billed service fees. Any earlier timer is disposed
        /// first, so repeated calls never leave two timers firing.
        /// </summary>
        private void StartTimeFeeRefresh()
        {
            refreshTimer?.Dispose();

            refreshTimer = new Timer(
                async stateInfo =>
                {
                    try
                    {
                        // The timer may have been disposed and cleared between scheduling and
                        // running this callback, so the callback returns at once in that case.
                        if (refreshTimer == null) return;
                        // Change(-1, -1) stops further ticks while the awaited refresh runs.
                        // Without it, a slow refresh could overlap the next tick. The finally
                        // block restarts the timer.
                        refreshTimer.Change(-1, -1); // 暂停timer执行，防止重入

                        if (consumptionService == null) return;

                        // Only recalculates when at least one order fee is a time-based service
                        // fee whose time record is in the Normal status. Orders without such a fee
                        // skip the work on every tick.
                        if (consumptionService.OrderLogic.OrderFees.Any(t =>
                            t.FeeType == OrderFeeType.ServiceFee
                            && t.ServiceFeeType == ServiceFeePlanType.Time
                            && t.ServiceTimeRecord.Status == ServiceFeeTimeStatus.Normal))
                        {
                            await consumptionService.RefreshTimeServiceFeeAmount();
                            // The timer callback runs off the renderer's context, so
                            // StateHasChanged is marshalled through InvokeAsync.
                            await InvokeAsync(StateHasChanged);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Restarts with refreshInterval as both the delay and the period, after
                        // the awaited work in the try block has finished. Errors from a disposed
                        // timer are swallowed so a closing page doesn't surface them.
                        if (refreshTimer != null)
                        {
                            try
                            {
                                refreshTimer.Change(refreshInterval, refreshInterval); // 重启timer
                            }
                            catch
                            {
                            }
                        }
                    }
                },
                new AutoResetEvent(false), // 用于同步
                refreshInterval, // 初始执行延迟
                refreshInterval  // 执行间隔
            );
        }

        #endregion

        /// <summary>
        /// After settlement, other views are told to refresh table states before this page closes.
        /// </summary>
        public async Task AfterSettled()
        {
            LocalMessage.SendTableRefreshMsg();
            await Close();
        }

        /// <summary>
        /// Toggles the table-bill print setting through the operation pipeline, with no follow-up
        /// callback.
        /// </summary>
        private async Task ChanePrintTableBill()
        {
            await this.orderDishInteractive.ExecuteOpeation(new DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventArg()
            {
                EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ChangePrintTableBill
            });
        }
        /// <summary>
        /// Same pattern as above for the kitchen-bill print setting.
        /// </summary>
        private async Task ChangePrintKitchenBill()
        {
            await this.orderDishInteractive.ExecuteOpeation(new DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventArg()
            {
                EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ChangePrintKitchenBill
            });
        }

        /// <summary>
        /// 菜品选中事件，刷新购物车数据
        /// </summary>
        private async Task OnOrderDishItemSelected(ShowOrderItemVModel item)
        {
            // Function panels are refreshed on every selection change because their enabled state
            // depends on the selected items.
            orderDishFuncComp?.Refresh();
            settleFuncComp?.Refresh();
            //菜品选择不一样了则关闭反结对话框
            if (item?.Id != lastSelectedItemId)
            {
                // A change of selected dish, including a change to or from nothing, closes any
                // open page dialog. Re-selecting the same item leaves it open.
                await orderDishInteractive.ClosePageDialog();
            }
            // A null item is stored as an empty string, so selecting nothing and then an item with
            // a real id counts as a change.
            lastSelectedItemId = item?.Id ?? "";

            if (item != null)
            {
                try
                {
                    //购物车数据修改不对立刻刷新界面
                    if (numOperationComp != null)
                    {
                        // UI refresh errors for a real item are logged and swallowed so that a
                        // display problem doesn't block the selection. The null-item refresh below
                        // is not wrapped.
                        numOperationComp.RefreshUI(item, this.compOrderDishList.Dishes);
                    }
                }
                catch (Exception ex)
                {

                    LogUtil.Error($"刷新购物车数据界面错误", ex);
                }
            }
            else
            {
                numOperationComp?.RefreshUI(item, this.compOrderDishList.Dishes);
            }
            // With multi-select on, the page re-renders itself, since several selected rows can
            // change the visible state at once.
            if (orderDishInteractive.IsMultipleSelectItem)
            {
                StateHasChanged();
            }
            // The customer display gets the current amounts and the newly selected dish, or null
            // when the selection was cleared.
            UIHelper.SendSecondScreenMsg(new SecondScreenMsgData()
            {
                AmountLogic = orderDishInteractive.Service.OrderLogic,
                SelectedDish = item
            });

            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds the caption and enabled state for each requested function button. Each entry is
        /// keyed by its function type, so a duplicate in funcTypes makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<RestaurantOrderDishFuncType, OrderDishFuncDisplayVModel> GetOrderDishFuncDisplay(
            List<RestaurantOrderDishFuncType> funcTypes)
        {
            var result = new Dictionary<RestaurantOrderDishFuncType, OrderDishFuncDisplayVModel>();

            // One shared context feeds every button calculation: the order logic, the selected
            // items, all items, the online configuration and whether a service fee exists. Empty
            // lists stand in for a missing dish list.
            var context = new OrderDishFuncDisplayContext
            {
                OrderLogic = this.consumptionService?.OrderLogic,
                SelectedItems = this.compOrderDishList?.MultipleSelectedItems ?? new List<ShowOrderItemVModel>(),
                AllItems = compOrderDishList?.Dishes ?? new List<ShowOrderItemVModel>(),
                OnlineConfig = DataCache.Instance.OnlineConfig,
                ExistsServiceFee = existsServiceFee,
                HasMultipleSpecsFunc = (dishId) =>
                {
                    // A dish has multiple specs only when it appears in PriceDishMaps with more
                    // than one spec. For example, 2 specs gives true, 1 spec gives false, and an
                    // unmapped dish id gives false.
                    if (orderDishInteractive.PriceDishMaps.TryGetValue(dishId, out var priceDish))
                    {
                        return priceDish.Specs.Count > 1;
                    }
                    return false;
                }
            };

            // The enum's description is passed as the base caption, and BusinessHelper returns the
            // formatted name and an enabled flag for each type.
            foreach (var funcType in funcTypes)
            {
                // 使用BusinessHelper生成显示文案和计算可用状数
                var facts = BusinessHelper.GetOrderDishFuncDisplay(funcType, funcType.GetDescription(), context);

                // 构建最终的显示模型
                var displayModel = new OrderDishFuncDisplayVModel
                {
                    Name = facts.Name,       // 功能显示文案（已格式化）
                    Enabled = this.consumptionService != null ? facts.Enabled : false, // 可用状态
                };

                // Every button is forced to disabled while no consumption service is loaded,
                // whatever BusinessHelper reported.
                result.Add(funcType, displayModel);
            }

            return result;
        }

        #region 功能按钮点击操作

        /// <summary>
        /// Routes a function-button press to its order operation. Most cases only name an event
        /// type and leave validation and execution to ExecuteOpeation. A type with no case here
        /// does nothing.
        /// </summary>
        private async Task ExecuteOrderDishFunc(RestaurantOrderDishFuncType funcType)
        {
            switch (funcType)
            {
                // Closing only dismisses the page-level dialog held by the interactive service.
                // The page itself stays open.
                case RestaurantOrderDishFuncType.CloseOrderPage:
                    await this.orderDishInteractive.ClosePageDialog();
                    break;
                case RestaurantOrderDishFuncType.CancelOrder:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.CancelOrder,
                        AfterExecute = (p) =>
                        {
                            return this.Close();
                        }
                    });
                    break;
                case RestaurantOrderDishFuncType.SetFeedingAndCooking:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.SetFeedingAndCooking
                    });
                    break;
                case RestaurantOrderDishFuncType.DeleteDish:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.DeleteShopCartItem
                    });
                    break;
                case RestaurantOrderDishFuncType.ChangeDishRemarks:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ItemRemark
                    });
                    break;
                case RestaurantOrderDishFuncType.ChangeDishDiscount:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ItemDiscountOrReduce
                    });
                    break;
                case RestaurantOrderDishFuncType.CopyDish:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.CopyOrderItems
                    });
                    break;
                case RestaurantOrderDishFuncType.SetDishTakeout:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.SetShopCartItemTakeout
                    });
                    break;
                case RestaurantOrderDishFuncType.PrintAmountBill:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.PrintPrepareAmountBill
                    });
                    break;
                case RestaurantOrderDishFuncType.PreviewOrderInfo:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.PrintPreviewBill
                    });
                    break;
                case RestaurantOrderDishFuncType.PrepareAmount:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.PrepareAmount
                    });
                    break;
                case RestaurantOrderDishFuncType.SplitOrderDish:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.SplitOrderItem
                    });
                    break;
                case RestaurantOrderDishFuncType.ShareTableOrder:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.TableShareOrder,
                        AfterExecute = p => this.Close(new OrderDishPageResult()
                        {
                            Type = 1,
                            ResultData = p
                        })
                    });
                    break;
                case RestaurantOrderDishFuncType.SetDishOrderGroup:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.CohereDish
                    });
                    break;
                case RestaurantOrderDishFuncType.BatchCallUp:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.BatchItemsWaitCall
                    });
                    break;
                case RestaurantOrderDishFuncType.Deposit:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.Deposit,
                        Arg = DepositType.Reserve
                    });
                    break;
                case RestaurantOrderDishFuncType.OperationLog:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.OrderOperationLog
                    });
                    break;
                case RestaurantOrderDishFuncType.ChangeDishPrice:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ChangeItemPrice
                    });
                    break;
                case RestaurantOrderDishFuncType.OrderRemark:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.OrderRemark
                    });
                    break;
                case RestaurantOrderDishFuncType.SetOrderFee:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.OrderServiceFee
                    });
                    break;
                case RestaurantOrderDishFuncType.DishWaitCall:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ItemWaitCall
                    });
                    break;
                case RestaurantOrderDishFuncType.ChangeDishSpec:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ChangeShopCartSpec
                    });
                    break;
                case RestaurantOrderDishFuncType.GiveDishOrCancelGive:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ItemGiftAndCancelGift
                    });
                    break;
                case RestaurantOrderDishFuncType.LockOrder:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.LockOrder
                    });
                    break;
                case RestaurantOrderDishFuncType.CallUpDishItem:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ItemCallUp
                    });
                    break;
                case RestaurantOrderDishFuncType.BatchCallUpDishItem:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.BatchItemsCallUp
                    });
                    break;
                case RestaurantOrderDishFuncType.ReminderOrder:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ReminderBatchItems
                    });
                    break;
                case RestaurantOrderDishFuncType.ReminderDishItem:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ReminderOrderItem
                    });
                    break;
                case RestaurantOrderDishFuncType.ReturnDish:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ReturnOrderItem
                    });
                    break;
                case RestaurantOrderDishFuncType.DishCross:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.CrossItem
                    });
                    break;
                case RestaurantOrderDishFuncType.ChangeDishOrder:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.ChangeItemOrder
                    });
                    break;
                case RestaurantOrderDishFuncType.MulDishOrder:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.OrderMutilDish
                    });
                    break;
                case RestaurantOrderDishFuncType.RepeatOrder:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.AddSameDish
                    });
                    break;
                case RestaurantOrderDishFuncType.AddIsUrgentItem:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.IsUrgent
                    });
                    break;
                case RestaurantOrderDishFuncType.PartOrderDish:
                    await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                    {
                        EventType = DALLALIN.RMS.POS.Cores.Models.OrderOpeationEventType.PartOrderDish
                    });
                    break;
            }
        }
        #endregion
    }
}
