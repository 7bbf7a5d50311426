/*
 * Works out and runs the settle-function menu of the order-dish dialog. GetSettleFuncDisplay takes
 * the current selection in compOrderDishList, the order state held by
 * consumptionService.OrderLogic and the cached online config, and gives each requested function
 * type a caption and an enabled flag. ExecuteSettleFunc turns a chosen function type into an
 * OrderOpeationEventArg and hands it to orderDishInteractive.ExecuteOpeation; two of these
 * operations close the dialog when they finish. The remaining helpers decide whether checkout is
 * allowed, refresh the dish list when the search keyword is cleared, and report whether group
 * verification applies.
 */
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using SqlSugar;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public partial class OrderDishPage : BaseDialog<OrderDishPageResult>, IOrderDishInteractive
{
    /// <summary>
    /// Builds one display entry per requested function type, in the order given. An entry starts
    /// disabled and captioned with the enum description. It becomes enabled only when its case
    /// below finds the selection and order state suitable.
    /// </summary>
    private Dictionary<RestaurantSettleFuncType, OrderDishFuncDisplayVModel> GetSettleFuncDisplay(List<RestaurantSettleFuncType> funcTypes)
    {
        Dictionary<RestaurantSettleFuncType, OrderDishFuncDisplayVModel> result = new Dictionary<RestaurantSettleFuncType, OrderDishFuncDisplayVModel>();

        // With no list component the selection counts as empty, so later checks see zero selected
        // items and a null selectedItem.
        var selectedItems = compOrderDishList?.MultipleSelectedItems ?? new List<ShowOrderItemVModel>();
        // The config is read once and shared by the PrepareAmount and LocalTable checks for every
        // function type.
        var config = DataCache.Instance.OnlineConfig;

        foreach (var t in funcTypes)
        {
            var enabled = false;
            var name = t.GetDescription();

            // Without a consumption service no case runs, so every function comes back disabled
            // under its default caption.
            if (consumptionService != null)
            {
                var orderItems = compOrderDishList.Dishes;
                // The selection count splits the checks into multi-select and single-select rules.
                // Three selected items give multipleSelected true and selectedItem null. One gives
                // that item, and zero gives null, so single-select checks also receive null when
                // nothing is selected.
                var multipleSelected = selectedItems.Count > 1;
                var selectedItem = multipleSelected ? null : selectedItems.FirstOrDefault();

                switch (t)
                {
                    case RestaurantSettleFuncType.PrintPrepareAmountBill:
                        {
                            // Printing the prepayment bill needs at least one order fee of type
                            // 预付款.
                            if (consumptionService.OrderLogic.OrderFees.Any(t => t.FeeType == OrderFeeType.预付款))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.EditWeigh:
                        {
                            if (BusinessHelper.CanEditWeight(selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.ReminderDish:
                        {
                            // Several selected items enable reminding without checking each item.
                            // A single item must pass the CanReturnDish check instead.
                            if (multipleSelected)
                            {
                                enabled = true;
                            }
                            else if (BusinessHelper.CanReturnDish(selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.CrossDish:
                        {
                            if (multipleSelected)
                            {
                                enabled = true;
                            }
                            else if (BusinessHelper.CanCrossDish(selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.BatchReminderDish:
                        {
                            // Batch reminding ignores the selection and needs no multi-select. At
                            // least one order item must be not returned (IsReturn 0), have
                            // IsCallUp other than 1, and not be a shopping-cart item.
                            if (!multipleSelected && orderItems.Where(t => t.Item.IsReturn == 0 && t.Item.IsCallUp != 1).Any(t => !t.Item.IsShopCart))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.ItemDiscount:
                        {
                            if (multipleSelected)
                            {
                                // With several items selected, every one must be a dish or free
                                // item, not a dish inside a package, allow manual discount, and
                                // not be returned.
                                if (selectedItems.Count > 0 && selectedItems.All(t => t.Item.ItemType == OrderDishItemType.DishOrFree && t.Item.PackageFlag != OrderDishPackageFlag.PackageDish && t.Item.DishConfig.IsManualDiscount && t.Item.IsReturn == 0))
                                {
                                    enabled = true;
                                }
                            }
                            else
                            {
                                if (BusinessHelper.CanManualDiscountDish(selectedItem, consumptionService.OrderLogic))
                                {
                                    enabled = true;

                                    // When the selected item already carries a manual discount
                                    // promo, the caption becomes a cancel-discount label. Only if
                                    // it doesn't, a manual coupon promo turns it into a
                                    // cancel-reduction label. So an item with both promos shows
                                    // the discount caption.
                                    if (consumptionService.OrderLogic.ConsumptionPromos.Any(t => t.ItemGroupUniFlag.Equals(selectedItem.Id) && t.PromoCode == PromotionCode.ItemManualDiscount))
                                    {
                                        name = "取消折扣";
                                    }
                                    else if (consumptionService.OrderLogic.ConsumptionPromos.Any(t => t.ItemGroupUniFlag.Equals(selectedItem.Id) && t.PromoCode == PromotionCode.ItemManualCoupon))
                                    {
                                        name = "取消减免";
                                    }
                                }
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.ItemKitNotice:
                        {
                            if (multipleSelected) //多菜菜
                            {
                                enabled = true;
                            }
                            else
                            {
                                // A single item must be a dish or free item and not a dish inside
                                // a package. With nothing selected, selectedItem is null and the
                                // function stays disabled.
                                if (selectedItem != null && selectedItem.Item.ItemType == OrderDishItemType.DishOrFree && selectedItem.Item.PackageFlag != OrderDishPackageFlag.PackageDish)
                                    enabled = true;
                            }

                        }
                        break;
                    case RestaurantSettleFuncType.CopyDish:
                        {
                            // Copying is never offered for a multi-selection. Otherwise it ignores
                            // which item is selected and needs a non-group order with at least one
                            // item that isn't returned.
                            if (multipleSelected)
                            {
                                enabled = false;
                            }
                            else if (!consumptionService.OrderLogic.IsGroupOrder && orderItems.Any(t => t.Item.IsReturn == 0))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.ServiceFee:
                        {
                            // Depends only on the existsServiceFee field, not on the selection or
                            // the items.
                            if (existsServiceFee)
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.SystemLog:
                        {
                            enabled = true;
                        }
                        break;
                    case RestaurantSettleFuncType.PrepareAmount:
                        {
                            // Both config conditions must hold: DepositSettings equal to 1 and a
                            // DepositApplicationModule list that contains 2. A null module list
                            // leaves the function disabled.
                            if (config.DepositSettings == 1 && config.DepositApplicationModule?.Contains(2) == true)
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.DismantleDish:
                        {
                            if (multipleSelected)
                            {
                                enabled = false;
                            }
                            else if (BusinessHelper.CanSplitDish(consumptionService.OrderLogic, selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.SpliceTable:
                        {
                            // This break leaves the switch early with enabled still false, so
                            // group orders can never splice tables. All other orders can.
                            if (consumptionService.OrderLogic.IsGroupOrder)
                            {
                                break;
                            }

                            enabled = true;
                        }
                        break;
                    case RestaurantSettleFuncType.StartCookingByType:
                        {
                            if (multipleSelected)
                            {
                                enabled = false;
                            }
                            else if (orderItems.Any(t => t.Item.IsCallUp == 1))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.CollectDeposit:
                        enabled = true;
                        break;
                    case RestaurantSettleFuncType.EditPrice:
                        {
                            if (multipleSelected)
                            {
                                enabled = false;
                            }
                            else if (BusinessHelper.CanChangePriceDish(selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.OrderKitNotice:
                        {
                            // An order with no items keeps the order kitchen notice disabled. The
                            // break skips the assignment below.
                            if (orderItems.Count <= 0)
                            {
                                break;
                            }

                            enabled = true;
                        }
                        break;
                    case RestaurantSettleFuncType.LocalTable:
                        {
                            // Enabled when table locking is switched on in config, or when the
                            // order is already locked. A locked order gets the unlock caption, so
                            // it can still be unlocked after the config setting is turned off.
                            if (config.TableLocking == 1 || consumptionService.OrderLogic.MainOrder.Order.LockStatus == 1)
                            {
                                enabled = true;

                                if (consumptionService.OrderLogic.MainOrder.Order.LockStatus == 1)
                                {
                                    name = "解锁";
                                }
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.MoveDish:
                        {
                            if (multipleSelected)
                            {
                                enabled = false;
                            }
                            else if (BusinessHelper.CanMoveDish(consumptionService.OrderLogic, selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.DishCommissionStaff:
                        {
                            // Without any commission staff loaded, the function stays disabled
                            // whatever is selected.
                            if (commissStaffs.IsNullOrEmpty())
                            {
                                break;
                            }

                            if (multipleSelected)
                            {
                                // This branch runs only with more than one item selected, so any
                                // multi-selection enables commission staff assignment.
                                enabled = selectedItems.Count > 0;
                            }
                            else if (BusinessHelper.CanCommission(selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.RePrintKitchen:
                        {
                            if (multipleSelected)
                            {
                                enabled = true;
                            }
                            else if (BusinessHelper.CanPrintItemKitchen(selectedItem))
                            {
                                enabled = true;
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.RePrintCustomerView:
                        {
                            enabled = true;
                        }
                        break;
                    case RestaurantSettleFuncType.Give:
                        {
                            if (multipleSelected)
                            {
                                enabled = false;
                            }
                            else if (BusinessHelper.CanGiftDish(selectedItem))
                            {
                                enabled = true;
                                // An item that already has a PresentAmount promo keeps the
                                // function enabled, but the caption becomes a cancel-gift label.
                                if (consumptionService.OrderLogic.ConsumptionPromos.Any(t => t.ItemGroupUniFlag.Equals(selectedItem.Id) && t.PromoCode == PromotionCode.PresentAmount))
                                {
                                    name = "取消赠送";
                                }
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.StartCooking:
                        {
                            if (multipleSelected)
                            {
                                // For a multi-selection, every selected item must be a non-cart
                                // dish or free item, not a dish inside a package, and have
                                // IsCallUp equal to 1.
                                if (selectedItems.Count > 0 && selectedItems.All(t => !t.Item.IsShopCart && t.Item.ItemType == OrderDishItemType.DishOrFree && t.Item.PackageFlag != OrderDishPackageFlag.PackageDish && t.Item.IsCallUp == 1))
                                {
                                    enabled = true;
                                }
                            }
                            else if (BusinessHelper.CanCallUpDish(selectedItem))
                            {
                                // A single item must pass CanCallUpDish and also have IsCallUp
                                // equal to 1.
                                if (selectedItem.Item.IsCallUp == 1)
                                {
                                    enabled = true;
                                }
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.ReturnDish:
                        {
                            if (multipleSelected)
                            {
                                // Group orders can't return several items at once. The break
                                // leaves the switch disabled.
                                if (consumptionService.OrderLogic.IsGroupOrder)
                                {
                                    break;
                                }

                                if (selectedItems.Count > 0 && selectedItems.All(t => BusinessHelper.CanReturnDish(t)))
                                {
                                    enabled = true;
                                }
                            }
                            else
                            {
                                // The cancel-return check runs first. An item that passes it and
                                // already has IsReturn 1 gets the cancel-return caption.
                                // CanReturnDish is only consulted when the cancel check fails.
                                if (BusinessHelper.CanCancelReturnDish(selectedItem))
                                {
                                    enabled = true;
                                    if (selectedItem.Item.IsReturn == 1)
                                    {
                                        name = "取消退菜";
                                    }
                                }
                                else if (BusinessHelper.CanReturnDish(selectedItem))
                                {
                                    enabled = true;
                                }
                            }
                        }
                        break;
                    case RestaurantSettleFuncType.Repeal:
                        {
                            enabled = true;
                        }
                        break;
                }
            }

            // Dictionary.Add throws when funcTypes holds the same function type twice, so callers
            // must pass distinct types.
            result.Add(t, new OrderDishFuncDisplayVModel
            {
                Name = name,
                Enabled = enabled
            });
        }

        return result;
    }

    /// <summary>
    /// Maps the chosen function type to an operation event and awaits the interactive handler. A
    /// type with no case here does nothing, and the closed-menu type only closes the page dialog.
    /// </summary>
    private async Task ExecuteSettleFunc(RestaurantSettleFuncType funcType)
    {
        switch (funcType)
        {
            case RestaurantSettleFuncType.RestaurantSettleCustomFuncClosed:
                await orderDishInteractive.ClosePageDialog();
                break;
            case RestaurantSettleFuncType.Repeal:
                // After the order is cancelled, the AfterExecute callback closes this dialog
                // without a result.
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.CancelOrder, AfterExecute = async (p) => await Close() });
                break;
            case RestaurantSettleFuncType.EditWeigh:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.EditItemWeight });
                break;
            case RestaurantSettleFuncType.ReminderDish:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ReminderOrderItem });
                break;
            case RestaurantSettleFuncType.BatchReminderDish:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ReminderBatchItems });
                break;
            case RestaurantSettleFuncType.ItemDiscount:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ItemDiscountOrReduce });
                break;
            case RestaurantSettleFuncType.ItemKitNotice:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ItemKitNotice });
                break;
            case RestaurantSettleFuncType.CopyDish:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.CopyOrderItems });
                break;
            case RestaurantSettleFuncType.PrintPrepareAmountBill:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.PrintPrepareAmountBill });
                break;
            case RestaurantSettleFuncType.SystemLog:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.OrderOperationLog });
                break;
            case RestaurantSettleFuncType.PrepareAmount:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.PrepareAmount });
                break;
            case RestaurantSettleFuncType.DismantleDish:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.SplitOrderItem });
                break;
            case RestaurantSettleFuncType.SpliceTable:
                // Splicing tables closes the dialog with a result of Type 1 that carries the
                // operation's own result data p back to the caller.
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.TableShareOrder, AfterExecute = async (p) => await Close(new OrderDishPageResult { Type = 1, ResultData = p }) });
                break;
            case RestaurantSettleFuncType.StartCookingByType:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.BatchItemsCallUp });
                break;
            case RestaurantSettleFuncType.CollectDeposit:
                // 收订金 opens a deposit operation of type 定金, and GetSettleFuncDisplay always
                // enables it.
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.Deposit, Arg = DepositType.定金 });
                break;
            case RestaurantSettleFuncType.EditPrice:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ChangeItemPrice });
                break;
            case RestaurantSettleFuncType.OrderKitNotice:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.OrderKitNotice});
                break;
            case RestaurantSettleFuncType.ServiceFee:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.OrderServiceFee });
                break;
            case RestaurantSettleFuncType.MoveDish:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ChangeItemOrder });
                break;
            case RestaurantSettleFuncType.DishCommissionStaff:
                // Passes the commission staff list as the argument, through
                // ObjectCopyUtil.DeepCloneByEmit. This is the same list that GetSettleFuncDisplay
                // requires to be non-empty before it enables this function.
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.OrderedDishCommissionStaff, Arg = ObjectCopyUtil.DeepCloneByEmit(commissStaffs) });
                break;
            case RestaurantSettleFuncType.RePrintKitchen:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.RePrintKitBill });
                break;
            case RestaurantSettleFuncType.RePrintCustomerView:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.RePrintTableBill });
                break;
            case RestaurantSettleFuncType.Give:
                // One event type covers both giving and cancelling a gift. GetSettleFuncDisplay
                // only changes the caption.
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ItemGiftAndCancelGift });
                break;
            case RestaurantSettleFuncType.StartCooking:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ItemCallUp });
                break;
            case RestaurantSettleFuncType.ReturnDish:
                // One event type covers both returning and cancelling a return, matching the
                // caption switch in GetSettleFuncDisplay.
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.ReturnOrderItem });
                break;
            case RestaurantSettleFuncType.LocalTable:
                // Locking and unlocking go through the same LockOrder event. The caption set in
                // GetSettleFuncDisplay shows which one applies.
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.LockOrder });
                break;
            case RestaurantSettleFuncType.CrossDish:
                await orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg { EventType = OrderOpeationEventType.CrossItem });
                break;
        }
    }

    /// <summary>
    /// Checkout depends on whether the order has listed items. With items, it is allowed only when
    /// none of them is still a shopping-cart item. With no items, it needs a positive
    /// ServiceOriginAmount. For example, an empty list with ServiceOriginAmount 0 gives false.
    /// </summary>
    private bool CanCheckout()
    {
        // A null list component makes this lifted comparison false, so the else branch runs.
        if (compOrderDishList?.Dishes.Count > 0)
        {
            return compOrderDishList?.Dishes?.Any(t => t.Item.IsShopCart) != true;
        }
        else
        {
            // A null anywhere in this chain makes the comparison false, so checkout is refused.
            return consumptionService?.OrderLogic?.Consumption?.ServiceOriginAmount > 0; }
    }

    private Task AfterKeywordChanged()
    {
        // Only a cleared keyword (null or empty) refreshes compDishList. A non-empty keyword
        // returns a completed task without refreshing.
        if (string.IsNullOrEmpty(keyword))
        {
            // A missing dish list component falls back to a completed task, so callers can always
            // await the result.
            return compDishList?.Refresh() ?? Task.CompletedTask;
        }
        return Task.CompletedTask;
    }

    private bool IsEnabledGroupVerity()
    {
        // Comparing with false makes a null anywhere in the chain count as not enabled. The result
        // is true only for a known non-group order.
        return orderDishInteractive?.Service?.OrderLogic?.IsGroupOrder == false;
    }
}
