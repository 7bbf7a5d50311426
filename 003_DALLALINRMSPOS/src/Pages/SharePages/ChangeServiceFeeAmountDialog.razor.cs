/*
 * A dialog for entering a new service fee amount and a reason. On first render it selects the text
 * in the amount input. Before a key is sent, it moves focus back to that input if no text field
 * has focus. Submit packs the amount, the reason and the current staff member as operator into a
 * ChangeServiceFeeParamVModel.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public partial class ChangeServiceFeeAmountDialog : BaseDialog<ChangeServiceFeeParamVModel>
    {
        private string amount;
        private long reasonId;
        private string reasonText;
        [Parameter] public string Title { get; set; }
        private DallalinInput inputComp;
        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // After the first render, it waits 100 ms and then selects all text in the input,
                // but only if the component reference has been set.
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.SelectAllTextAsync();
                }
            }
        }

        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                // The script function "isTextFoucs" reports whether a text field has focus. When
                // it returns false, focus goes to the amount input so the next key lands there.
                if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        public async override Task Submit()
        {
            // The amount string is converted with ToDecimal. No authorizer is recorded, and the
            // operator is the staff member stored in LocalData.
            await Close(new ChangeServiceFeeParamVModel { Amount = amount.ToDecimal(), AuthId = 0, AuthName = string.Empty, OperatorId = LocalData.CurrentStaffId, OperatorName = LocalData.CurrentStaffName, Reason = reasonText, ReasonId = reasonId });
        }
    }
}
