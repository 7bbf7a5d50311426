/*
 * Dialog for editing a payment amount, with a decimal result type. It shows the PayAmount
 * parameter as text, selects that text shortly after the first render, and moves focus back to the
 * input before a key is sent if no text field has focus.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.Models.Entitys;
using static DALLALIN.RMS.POS.Components.DallalinInput;
using DALLALIN.RMS.Common.Extends;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    public partial class ChangePayAmountDialog : BaseDialog<decimal>
    {
        /// <summary>
        /// 支付金额
        /// </summary>
        [Parameter]
        public decimal? PayAmount { get; set; }

        /// <summary>
        /// 最大的支付的金额
        /// </summary>
        [Parameter]
        public decimal MaxPayAmount { get; set; }

        DallalinInput inputComp;
        string payAmount;
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // PayAmount.Value requires the parameter to be supplied; a null PayAmount throws
            // InvalidOperationException here.
            payAmount = PayAmount.Value.ToStr();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Same 100 ms pause as the cash dialog, with a null check on the unbound input
                // reference.
                await Task.Delay(100);
                if (inputComp != null)
                    await inputComp.SelectAllTextAsync();
            }
        }

        /// <summary>
        /// The JS function isTextFoucs decides whether focus must return to the amount input before
        /// the key is sent.
        /// </summary>
        async Task OnBeforSendKey()
        {
            await base.Invoke(async () =>
            {
                var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFoucs)
                {

                    await inputComp.FocusAsync();
                }
            });

        }
    }
}
