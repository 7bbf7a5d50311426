/*
 * Forces this component to re-render once a minute with a System.Threading.Timer, which starts on
 * initialization and is released on disposal.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Common;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class ShowTimeComp : ComponentBase, IDisposable
    {
        [Parameter] public string? Class { get; set; }

        [Parameter] public string? Style { get; set; }

        private System.Threading.Timer? timer;

        public void Dispose()
        {
            // Disposing the timer stops further ticks from re-rendering a removed component, and
            // any exception raised here is swallowed.
            try
            {
                timer?.Dispose();
                timer = null;
            }
            catch
            {
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Releases any earlier timer so that repeated initialization does not leave two timers
            // running.
            timer?.Dispose();
            // A due time of 0 fires at once, and then the timer fires every 60000 ms. The callback
            // runs off the render thread, so StateHasChanged goes through InvokeAsync.
            timer = new System.Threading.Timer(async (stateInfo) =>
            {
                await InvokeAsync(StateHasChanged);
                return;
            }, new System.Threading.AutoResetEvent(false), 0, 1000 * 60);

            await base.OnInitializedAsync();
        }
    }
}
