/*
 * Page form of the take-number screen. It opens on the take tab, reloads the waiting display child
 * when the take-number content changes, and offers a back action to the navigation-menu route.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using System.Net.WebSockets;

namespace DALLALIN.RMS.POS.Pages.TakeNumber
{
    public partial class TakeNumberIndexPage : BasePage
    {
        private readonly string TabCallTake = "take";
        private readonly string TabHistory = "history";

        private TakeNumberShowWaitingComp? showWaitingComp;

        /// <summary>
        /// Starts empty and is set to the take tab in OnInitializedAsync, before base
        /// initialization runs.
        /// </summary>
        private string ActiveTab = string.Empty;
        protected override async Task OnInitializedAsync()
        {
            ActiveTab = TabCallTake;
            await base.OnInitializedAsync();
        }

        private void GoBack()
        {
            NavigateToPage("navigation-menu");
        }


        private async Task OnTakeNumberChange()
        {
            // Null until the child component renders; in that case no refresh happens.
            if(showWaitingComp!= null)
            {
                await showWaitingComp.RefreshShowText();
            }
        }
    }
}
