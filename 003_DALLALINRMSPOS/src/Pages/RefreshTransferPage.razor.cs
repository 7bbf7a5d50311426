/*
 * Routes /refresh to a page that, after its first render, navigates to the shared static
 * RefreshUrl, and clears that value when the page is disposed.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages
{
    [Route("/refresh")]
    public class RefreshTransferPage : BasePage
    {
        public static string RefreshUrl = "";

        public override async ValueTask DisposeAsync()
        {
            await base.DisposeAsync();

            RefreshUrl = string.Empty;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                NavigateToPage(RefreshUrl);
            }
        }
    }
}
