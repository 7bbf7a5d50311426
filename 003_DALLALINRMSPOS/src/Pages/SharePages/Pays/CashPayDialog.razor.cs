/*
 * Cash payment dialog that prefills the entered amount with the settlement's outstanding total and
 * selects that text after the first render. It recalculates the remaining amount due as the entry
 * changes. On submit it rejects empty or non-positive amounts, then hands the amount and the
 * current staff member to the OnSubmit callback.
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
using DALLALIN.RMS.POS.WinForms.Controls;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    public partial class CashPayDialog : BaseDialog<DialogResult>
    {

        /// <summary>
        /// 需要结账的信息
        /// </summary>
        [Parameter]
        public ConsumptionLogic Settle { get; set; }

        [Parameter]
        public BiPaymentPatternInfo CurrentPay { get; set; }

        [Parameter]
        public Func<CashPayEventArgs, Task> OnSubmit { get; set; }


        /// <summary>
        /// 支付金额
        /// </summary>
        string payAmount = "";

        /// <summary>
        /// 剩余应收金额
        /// </summary>
        decimal totalObligationAmount = 0m;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Settle must be set before initialization because it is read here; the amount starts
            // as the outstanding total's default string form.
            payAmount = Settle.TotalObligationAmount.ToString();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Waits 100 ms after the first render before selecting the text; inputComp is
                // checked because the component reference may not be bound.
                await Task.Delay(100);
                if (inputComp != null)
                    await inputComp.SelectAllTextAsync();
            }
        }

        DallalinInput inputComp;

        /// <summary>
        /// Remaining equals outstanding minus entered: a total of 100 with "30" gives 70, and "120"
        /// gives -20; a negative entry leaves the previous remainder unchanged.
        /// </summary>
        Task PayAmountChanged()
        {
            if (payAmount.ToDecimal() >= 0)
                totalObligationAmount = Settle.TotalObligationAmount - payAmount.ToDecimal();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs before a key is sent: if the JS function isTextFoucs reports no focused text field,
        /// focus moves back to the amount input.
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


        public override Task Submit()
        {
            return base.Invoke(async () =>
            {
                // A null or non-positive entry such as "0" raises a MessageException inside
                // base.Invoke, so OnSubmit is not called.
                if (payAmount == null || payAmount.ToDecimal() <= 0)
                {
                    throw new MessageException("请输入正确的支付金额！");
                }
                // OnSubmit must be assigned; Sender passes this dialog so the handler can reach
                // it.
                await OnSubmit.Invoke(new CashPayEventArgs
                {
                    Sender = this,
                    PayAmount = payAmount.ToDecimal(),
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName

                });
            });
        }

    }
}
