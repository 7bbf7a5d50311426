/*
 * Asks the user to confirm the day settlement. Cancelling closes the dialog with Close. Confirming
 * returns Yes or No depending on the print flag, which starts out true.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.DaySettlement
{
    public partial class DaySettlementConfirmDialog : BaseDialog<DialogResult>
    {
        private bool isPrint = true;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        private async Task OnClickCancel()
        {
            await Close(DialogResult.Close);
        }

        private async Task OnClickConfirm()
        {
            // The caller learns whether to print only from this result: Yes means print, No means
            // settle without printing.
            if (isPrint)
            {
                await Close(DialogResult.Yes);
            }
            else
            {
                await Close(DialogResult.No);
            }
        }
    }
}
