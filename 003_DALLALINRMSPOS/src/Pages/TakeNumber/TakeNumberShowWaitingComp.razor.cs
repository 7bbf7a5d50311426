/*
 * Reloads its display through SearchTakeNumberList at start and then every 60 seconds on a timer,
 * and RefreshShowText gives an immediate reload. Each reload calls StateHasChanged through
 * InvokeAsync, because timer callbacks run off the render context.
 */
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RMS.POS.Pages.TakeNumber
{
    public partial class TakeNumberShowWaitingComp : ComponentBase,IDisposable
    {
        private System.Threading.Timer? timer;

        private string? ShowText;

        protected override Task OnInitializedAsync()
        {
            timer?.Dispose();
            // Due time 0 runs the first load at once, and the 60 * 1000 ms period repeats it each
            // minute.
            timer = new System.Threading.Timer(async (stateInfo) =>
            {
                await SearchTakeNumberList();
                await InvokeAsync(StateHasChanged);
            }, new System.Threading.AutoResetEvent(false), 0, 60 * 1000);

            return base.OnInitializedAsync();
        }

        public async Task RefreshShowText()
        {
            await SearchTakeNumberList();
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            try
            {
                // Disposing stops further ticks, and any exception it throws is swallowed.
                timer?.Dispose();
            }
            catch
            {

            }
        }
    }
}
