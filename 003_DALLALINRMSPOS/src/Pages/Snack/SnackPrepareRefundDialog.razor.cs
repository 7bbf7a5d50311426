/*
 * Refunds part or all of a snack order's prepaid deposit. On init it defaults the entered amount
 * to the refundable maximum and collects the refundable successful payments, largest first. It
 * then splits that amount across them into a map of pay Id to amount. Toggling a payment by hand
 * adds or removes that payment's share, and with several payments it also turns off automatic
 * re-splitting. Submit checks the amount against the maximum, zero and the map total before it
 * sends the refund and closes with a success result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Snack;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.Common;

namespace DALLALIN.RMS.POS.Pages.Snack
{
    /// <summary>
    /// 快餐获取退押金弹窗
    /// </summary>
    public partial class SnackPrepareRefundDialog
    {
        // 退款金额
        private string refundAmount = "";

        // 可退最大金额
        private string maxRefundAmount = "0";

        /// <summary>
        /// While true, ChangeRefundAmount re-splits the amount; once cleared by a manual toggle, it
        /// stays false for the dialog's life, so the manual split is kept.
        /// </summary>
        private bool isAutoCalc = true;

        /// <summary>
        /// Sorted by paid amount, largest first, so the automatic split takes from the biggest
        /// payments first.
        /// </summary>
        private List<ConsumptionPayData> canRefundPays = new();

        /// <summary>
        /// Pay Id to the share of the refund taken from that payment; Submit requires its values to
        /// sum exactly to the entered amount.
        /// </summary>
        private Dictionary<long, decimal> overflowPayRefundAmountMaps = new();

        private DallalinInput inputComp;

        /// <summary>
        /// 结账对象
        /// </summary>
        [Parameter]
        public ConsumptionLogic OrderLogic { get; set; } = default!;


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            this.maxRefundAmount = this.OrderLogic.AllowRefundDepositAmount.ToString("g0");
            this.refundAmount = this.maxRefundAmount;

            // Change, rounding, coupon and invoice entries are excluded, so only real successful
            // payments can receive a refund share.
            this.canRefundPays = this.OrderLogic.Pays.Where(t => t.Pay.IsSuccessPay
            && t.Pay.PaymentPatternType != PaymentPatternType.零钞
            && t.Pay.PaymentPatternType != PaymentPatternType.找零
            && t.Pay.PaymentPatternType != PaymentPatternType.优惠券
            && t.Pay.PaymentPatternType != PaymentPatternType.发票打印).Select(t => t.Pay)
            .OrderByDescending(t => t.PaidAmount)
            .ToList();

            // Builds the initial split so an untouched dialog already passes Submit's sum check.
            await this.ChangeRefundAmount();
        }

        private async Task ChangeRefundAmount()
        {
            if (!this.isAutoCalc)
                return;

            var refundAmount = this.refundAmount.ToDecimal();

            this.overflowPayRefundAmountMaps?.Clear();

            var restAmount = refundAmount;

            // Greedy example: amount 150 with pays of 100 and 80 gives the first its full 100 and
            // the second the remaining 50. If the amount exceeds all payments, the rest stays
            // unassigned and Submit rejects the mismatch.
            foreach (var pay in this.canRefundPays)
            {
                if (restAmount == 0)
                    break;

                decimal amount = 0;
                if (pay.PaidAmount - restAmount > 0)
                {
                    amount = restAmount;
                }
                else
                {
                    amount = pay.PaidAmount;
                }
                restAmount -= amount;

                // Payments with nothing paid are kept out of the map.
                if (amount > 0)
                    this.overflowPayRefundAmountMaps[pay.Id] = amount;
            }

            await Task.CompletedTask;
        }



        private async Task OnBeforSendKey()
        {
            await base.Invoke(async () =>
            {
                if (this.inputComp != null)
                {
                    await this.inputComp.FocusAsync();
                }
            });
        }

        private async Task ChangeOverflowRefund(bool checkState, long payId)
        {
            // With only one payment there is nothing to redistribute, so automatic splitting stays
            // on.
            if (this.canRefundPays.Count > 1)
                this.isAutoCalc = false;

            if (this.overflowPayRefundAmountMaps.ContainsKey(payId))
            {
                this.overflowPayRefundAmountMaps.Remove(payId);
            }
            else
            {
                var realRefundAmount = this.refundAmount.ToDecimal();
                // Only the part of the entered amount not yet covered is assigned. With amount 150
                // and 100 already mapped, selecting a pay of 80 adds 50; if the amount is fully
                // covered, selecting does nothing.
                var currentOverflowRefundAmount = this.overflowPayRefundAmountMaps.Values.Sum();
                if (realRefundAmount <= currentOverflowRefundAmount)
                    return;

                var restAmount = realRefundAmount - currentOverflowRefundAmount;
                var _pay = this.canRefundPays.FirstOrDefault(t => t.Id == payId);

                if (_pay != null)
                {
                    decimal amount = 0;
                    if (_pay.PaidAmount - restAmount > 0)
                    {
                        amount = restAmount;
                    }
                    else
                    {
                        amount = _pay.PaidAmount;
                    }

                    if (amount > 0)
                        this.overflowPayRefundAmountMaps[_pay.Id] = amount;
                }
            }

            await Task.CompletedTask;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Waits briefly after the first render, then selects the default amount so typing
                // replaces it.
                await Task.Delay(100);
                if (this.inputComp != null)
                {
                    await this.inputComp.SelectAllTextAsync();
                }
            }
        }

        public override Task Submit()
        {
            return base.Invoke(async () =>
            {
                // 检查
                var amount = this.refundAmount.ToDecimal();
                // The checks run in order and each stops the submit with its own message; nothing
                // is sent unless all three pass.
                if (amount > this.maxRefundAmount.ToDecimal())
                {
                    await AlertDialog.ShowErrorMessage($"退款金额不能大于{maxRefundAmount}元");
                    return;
                }

                if (amount <= 0)
                {
                    await AlertDialog.ShowErrorMessage($"退款金额必需大于0元");
                    return;
                }

                // Catches splits that no longer match the amount, such as after deselecting a
                // payment or typing a new amount in manual mode.
                if (this.overflowPayRefundAmountMaps.Sum(k => k.Value) != amount)
                {
                    await AlertDialog.ShowErrorMessage($"退款金额错误，与应退支付金额不匹配");
                    return;
                }
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // 提交
                    await ConsumptionService.SnackRefundPrepareAmount(new SnackRefundPrepareAmountParam
                    {
                        AuthId = 0,
                        AuthName = string.Empty,
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName,
                        ConsumptionId = this.OrderLogic.Consumption.Id,
                        RefundAmount = amount,
                        RefundPayMaps = this.overflowPayRefundAmountMaps
                    });

                    await this.AlertDialog.ShowInfoMessage("退押金成功！");

                    // Closes only after the request and the info message finish, reporting success
                    // to the caller.
                    await Close(new SnackPrepareRefundDialogResult { Success = true });
                });
            });
        }
    }
}
