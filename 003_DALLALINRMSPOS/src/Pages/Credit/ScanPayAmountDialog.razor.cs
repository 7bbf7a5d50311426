/*
 * A dialog for editing the amount to pay. The starting PayAmount is recorded as maxAmount, and
 * remainAmount is the part of it not yet covered. The input takes focus after the first render and
 * again before a key is sent if no text field has focus. Submit rejects empty or non-positive text
 * and closes with the parsed amount.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    public partial class ScanPayAmountDialog
    {
        [Parameter]
        public decimal PayAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Set once from the starting PayAmount at initialization and not changed afterwards.
        /// </summary>
        private decimal maxAmount;

        string InputAmount;

        /// <summary>
        /// Example: starting amount 100 and input "30" give PayAmount 30 and remainAmount 70.
        /// </summary>
        private decimal remainAmount => maxAmount - PayAmount;

        protected override async Task OnInitializedAsync()
        {
            InputAmount = PayAmount.ToString();
            maxAmount = PayAmount;
            await base.OnInitializedAsync();
        }

        DallalinInput inputComp;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Waits 100 ms after the first render, then focuses only if the input reference
                // has been set.
                await Task.Delay(100);
                if (inputComp is not null)
                {
                    await inputComp.FocusAsync();
                }
            }
        }

        private async Task OnBeforSendKey()
        {
            await base.Invoke(async () =>
            {
                // Asks the page through JS whether a text element has focus, and moves focus back
                // to the input only if none does.
                bool srcFouce = await JSRuntime!.InvokeAsync<bool>("isTextFoucs");
                if (!srcFouce) {
                    await inputComp.FocusAsync();
;                }
            });
        }

        private void OnAmountChanged()
        {
            // Text that does not parse becomes 0, which Submit refuses.
            PayAmount = InputAmount.ToDecimal(0);
        }
        public override async Task Submit()
        {
            if (string.IsNullOrEmpty(InputAmount))
            {
                await AlertDialog.ShowErrorMessage("金额不能为空");
                return;
            }

            // Text that does not parse, or parses to zero or less, is refused here before the
            // parse below.
            if (InputAmount.ToDecimal(0) <= 0)
            {
                await AlertDialog.ShowErrorMessage("金额不能为0");
                return;
            }

            PayAmount = InputAmount.ToDecimal(0);
            await Close(PayAmount);
        }
    }
}
