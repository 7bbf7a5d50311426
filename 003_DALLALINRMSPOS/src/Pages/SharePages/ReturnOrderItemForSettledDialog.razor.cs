/*
 * Returns dishes from a settled order and splits the refund across the order's successful
 * payments. Whenever a returned quantity changes, the order is deep-cloned, the return is applied
 * to the clone, and the drop in amount due is stored as that item's refund. If the order has
 * exactly one successful payment, the refund is spread over the payments automatically. Otherwise
 * the user toggles payments one by one. Submit requires the item refund total to equal the sum
 * assigned to payments, runs the permission checks, then sends the partial return and closes the
 * dialog.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business.Services;
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public partial class ReturnOrderItemForSettledDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Only read here; per-item refund amounts are worked out on deep clones, so this instance is
    /// never changed by the dialog.
    /// </summary>
    [Parameter]
    public ConsumptionLogic OrderLogic { get; set; } = default!;

    /// <summary>
    /// Plain items only: bag packaging and lines already marked as returned are excluded.
    /// </summary>
    private List<OrderItemData> canReturnItems = new();
    /// <summary>
    /// Keyed by order item id; Item1 is the quantity to return and Item2 is how much the order's
    /// NeedPayAmount drops when that quantity is returned.
    /// </summary>
    private Dictionary<long, (decimal, decimal)> returnItemMaps = new();      // 要退的菜 map
    /// <summary>
    /// Keyed by payment id; the value is the part of the refund paid back through that payment, and
    /// its sum must match the Item2 total at submit.
    /// </summary>
    private Dictionary<long, decimal> overflowPayRefundAmountMaps = new();    // 溢出的退款金额 map
    private long reasonId = 0;
    private string reasonText = string.Empty;
    private bool printKitBill = false;
    private bool printSettleBill = false;
    private bool isAutoCalc = false;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(() =>
        {
            canReturnItems = OrderLogic.OrderItems.Where(t => t.ItemType == OrderDishItemType.Item && t.PackageFlag != OrderDishPackageFlag.Bag && t.IsReturn == (int)OrderDishIsReturnType.No).ToList();
            // Automatic splitting is used only when exactly one payment succeeded; otherwise
            // ChangeRefundAmount leaves the map for the user to fill.
            isAutoCalc = OrderLogic.Pays.Count(t => t.Pay.IsSuccessPay) == 1;
            // The config value is only the default; changing it later goes through a permission
            // check in OnPrintSetChanged.
            printKitBill = DataCache.Instance.OnlineConfig.OrderRefundAutoPrint;
            return Task.CompletedTask;
        });
    }

    private Task ReturnWeightItemChanged(OrderItemData item, bool r)
    {
        // Weighed items are returned whole or not at all: either the full ItemNum or zero.
        var strNum = r ? item.ItemNum.ToStr() : "0";
        return ReturnItemNumChanged(item, strNum);
    }

    private Task ReturnItemNumChanged(OrderItemData item, string strNum)
    {
        var returnNum = strNum.ToDecimal();
        // A zero or negative quantity drops the item from the return.
        if (returnNum <= 0)
        {
            returnItemMaps.Remove(item.Id);
        }
        else
        {
            var clonedLogic = OrderLogic.DeepClone();
            clonedLogic.Consumption.ConsumptionStatus = DiningOrderStatus.Unpaid;
            clonedLogic.ReturnOrderItem(new ReturnOrderItemParamVModel
            {
                ItemIdNumMaps = new Dictionary<long, decimal>() { [item.Id] = returnNum }
            });
            // For example, if 100 is due before the return and 70 on the clone afterwards, this
            // item's refund is 30.
            var itemReturnAmount = OrderLogic.NeedPayAmount - clonedLogic.NeedPayAmount;
            returnItemMaps[item.Id] = (returnNum, itemReturnAmount);
        }
        return ChangeRefundAmount();
    }

    private async Task ChangeRefundAmount()
    {
        if (!isAutoCalc)
        {
            return;
        }
        // Fills payments in list order, each up to its PaidAmount. Example: a refund of 50 with
        // successful payments of 30 and 40 gives the first 30 (30−50 is not above zero) and the
        // second 20, leaving r at 0.
        var returnAmountTotl = returnItemMaps.Values.Sum(t => t.Item2);
        overflowPayRefundAmountMaps?.Clear();
        var r = returnAmountTotl;
        foreach (var pay in OrderLogic.Pays)
        {
            if (pay.Pay.IsSuccessPay)
            {
                // Stops once the whole refund is placed; payments that did not succeed are
                // skipped.
                if (r == 0)
                {
                    break;
                }
                decimal payOverflowAmount = 0;
                if (pay.Pay.PaidAmount - r > 0)
                {
                    payOverflowAmount = r;
                }
                else
                {
                    payOverflowAmount = pay.Pay.PaidAmount;
                }
                r -= payOverflowAmount;
                // A payment with nothing paid gets no entry.
                if (payOverflowAmount > 0)
                {
                    overflowPayRefundAmountMaps[pay.Pay.Id] = payOverflowAmount;
                }
            }
        }
        await Task.CompletedTask;
    }

    private async Task ChangeOverflowRefund(bool checkState, long payId)
    {
        // A payment that already has an amount is toggled off, and its amount is freed for other
        // payments.
        if (overflowPayRefundAmountMaps.ContainsKey(payId))
        {
            overflowPayRefundAmountMaps.Remove(payId);
        }
        else
        {
            var returnAmountTotl = returnItemMaps.Values.Sum(t => t.Item2).ToDecimal();
            var currentOverflowAmountTotal = overflowPayRefundAmountMaps.Values.Sum();
            // Nothing is assigned when the refund is already fully covered.
            if (returnAmountTotl <= currentOverflowAmountTotal) return;
            var canOverflowMax = returnAmountTotl - currentOverflowAmountTotal;
            var curPay = OrderLogic.Pays.FirstOrDefault(t => t.Pay.Id == payId);
            if (curPay != null)
            {
                decimal payOverflowAmount = 0;
                // The payment takes the smaller of its PaidAmount and the unassigned remainder.
                // Example: a refund of 50 with 30 already assigned and a payment of 40 gives 20.
                if (curPay.Pay.PaidAmount - canOverflowMax > 0)
                {
                    payOverflowAmount = canOverflowMax;
                }
                else
                {
                    payOverflowAmount = curPay.Pay.PaidAmount;
                }
                if (payOverflowAmount > 0)
                {
                    overflowPayRefundAmountMaps[curPay.Pay.Id] = payOverflowAmount;
                }
            }
        }
        await Task.CompletedTask;
    }

    private async Task OnPrintSetChanged(bool v1)
    {
        // If the check fails, printKitBill keeps its old value.
        var pass = await RightVerifyPower(PosOperateType.ReturnOrderItemPrintSetChange);
        if (pass)
        {
            printKitBill = v1;
        }
    }

    public override Task Submit()
    {
        return Invoke(async () =>
        {
            if (returnItemMaps.Count == 0)
            {
                await AlertDialog.ShowErrorMessage("请选择要退的菜品");
                return;
            }
            if (returnItemMaps.Sum(t => t.Value.Item1) <= 0)
            {
                await AlertDialog.ShowErrorMessage("请选择要退的菜品");
                return;
            }
            // The refund must be fully and exactly assigned to payments; the comparison is exact,
            // with no tolerance.
            if (returnItemMaps.Values.Sum(t => t.Item2) != overflowPayRefundAmountMaps.Values.Sum())
            {
                await AlertDialog.ShowErrorMessage("请选择要退款的结算方式");
                return;
            }
            // The special permission check runs for the current user, and again for an authorising
            // staff member if one is used, with the same order and returned quantities.
            var isPass = await RightVerifyPower(PosOperateType.ReturnOrderItem, 0, string.Empty,
                () => UIHelper.CheckReturnItemsSpecialPermission(AlertDialog, OrderLogic.Consumption.Id, OrderLogic.OrderItems, returnItemMaps.ToDictionary(t => t.Key, t => t.Value.Item1), LocalData.CurrentUser),
                (LoginInfo authStaff) => UIHelper.CheckReturnItemsSpecialPermission(AlertDialog, OrderLogic.Consumption.Id, OrderLogic.OrderItems, returnItemMaps.ToDictionary(t => t.Key, t => t.Value.Item1), authStaff));
            if (!isPass)
            {
                return;
            }
            // The service receives the quantities from Item1 and the per-payment map, with
            // RefundAmount set to the sum of that map.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await ConsumptionService.OrderItemPartReturn(new OrderItemPartReturnParamVModel
                {
                    AuthId = 0,
                    AuthName = string.Empty,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    ConsumptionId = OrderLogic.Consumption.Id,
                    RefundAmount = overflowPayRefundAmountMaps.Values.Sum(),
                    RefundPayMaps = overflowPayRefundAmountMaps,
                    PrintKitBill = printKitBill,
                    PrintSettleBill = printSettleBill,
                    ReasonId = reasonId,
                    ReasonName = reasonText,
                    ItemIdNumMaps = returnItemMaps.ToDictionary(t => t.Key, t => t.Value.Item1),
                });
                // The dialog closes with Yes only after the service call has returned.
                await AlertDialog.ShowInfoMessage("退菜成功！");
                await Close(DialogResult.Yes);
            });
        });
    }

}
