/*
 * Dialog form of the take-number screen. It opens on the take tab, and when its take-number
 * content changes it asks the waiting display child to reload its text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.TakeNumber;

public partial class TakeNumberIndexDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    private readonly string TabCallTake = "take";
    private readonly string TabHistory = "history";

    private TakeNumberShowWaitingComp? showWaitingComp;

    private string ActiveTab = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        ActiveTab = TabCallTake;
        await base.OnInitializedAsync();
    }

    private async Task OnTakeNumberChange()
    {
        // Before the child has rendered, the reference is null and the refresh is skipped.
        if (showWaitingComp != null)
        {
            await showWaitingComp.RefreshShowText();
        }
    }
}
