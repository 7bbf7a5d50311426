/*
 * Takes one deposit payment for a given payment pattern and closes with the service response once
 * the payment succeeds. The amount starts as ParamModel.ReceiveAmount, is cleaned up on each edit
 * and copied back into ParamModel, then sent to DepositService on submit. The amount and button
 * labels are chosen once, from the pattern type, during initialization. The input gets focus after
 * the first render, and again before key input whenever no text field has focus.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    /// <summary>
    /// 订金支付弹窗
    /// </summary>
    public partial class DepositPaymentDialog : BaseDialog<DepositOrderResponseModel>
    {
        /// <summary>
        /// 支付方式(含订金支付方式)
        /// </summary>
        [Parameter]
        public BiPaymentPatternInfo Payment { get; set; } = null!;

        /// <summary>
        /// 参数模型(含菜品详情)
        /// </summary>
        [Parameter]
        public DepositOrderCreateModel ParamModel { get; set; } = null!;

        /// <summary>
        /// Both labels stay empty for payment pattern types other than the three handled in
        /// OnInitializedAsync.
        /// </summary>
        private string pageDesc = "";
        private string buttonDesc = "";

        private string InputAmount = "";
        /// <summary>
        /// Set once from the starting ReceiveAmount. remainAmount subtracts the current
        /// ReceiveAmount from it, so a start of 100 with 60 entered leaves 40.
        /// </summary>
        private decimal maxAmount;

        private DallalinInput inputComp = null!;

        /// <summary>
        /// 剩余需支付金额
        /// </summary>
        private decimal remainAmount => maxAmount - ParamModel.ReceiveAmount;

        protected override async Task OnInitializedAsync()
        {
            InputAmount = ParamModel.ReceiveAmount.ToString();
            maxAmount = ParamModel.ReceiveAmount;

            switch ((PaymentPatternType)Payment!.PaymentPatternType)
            {
                case PaymentPatternType.CashRegisterReceive:
                    pageDesc = "本次收款金额";
                    buttonDesc = "收款";
                    break;

                case PaymentPatternType.Bill:
                case PaymentPatternType.MembershipBalance:
                    pageDesc = "本次记账金额";
                    buttonDesc = "记账";
                    break;
            }

            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Waits briefly before focusing. inputComp is checked because a component
                // reference is assigned only after that component has rendered.
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }
            }
        }

        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                // Asks the page script whether a text field already has focus, so focus moves to
                // the amount input only when none does.
                bool isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFocus)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        private void OnAmountChanged()
        {
            decimal newValue;

            // Unparsable or negative text clears the input. Otherwise the text is rewritten
            // without trailing zeros, so "12.50" becomes "12.5" and "007" becomes "7".
            if (!decimal.TryParse(InputAmount, out newValue) || newValue < 0)
            {
                InputAmount = "";
            }
            else
            {
                InputAmount = newValue.ToString("0.##");
            }

            // Keeps ParamModel in step with every edit, so remainAmount always reflects the latest
            // entry.
            ParamModel.ReceiveAmount = InputAmount.ToDecimal();
        }

        public override async Task Submit()
        {
            var result = new DepositOrderResponseModel();
            // Both amounts are read again from the input text, so the request carries exactly the
            // value shown.
            ParamModel.ReceiveAmount = InputAmount.ToDecimal();
            ParamModel.OperationAmount = InputAmount.ToDecimal();

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                try
                {
                    result = await new DepositService().DepositOrderPayAsync(ParamModel);
                    // The dialog closes only on success. On either error branch it stays open and
                    // keeps the entered amount.
                    await Close(result);
                }
                catch (MessageException ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage("订金支付失败");
                }
            });
        }

        public override async Task Close()
        {
            await base.Close();
        }
    }
}
