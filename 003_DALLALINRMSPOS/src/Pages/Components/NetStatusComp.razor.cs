/*
 * Shows an online or offline network icon. A background timer polls LocalData.IsNetOk every 3
 * seconds and triggers a re-render only when the value differs from the last one seen.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.POS.Cores;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class NetStatusComp : ComponentBase, IDisposable
    {
        /// <summary>
        /// The field is captured when the component is constructed, so the first render already
        /// shows the current status without waiting for the timer.
        /// </summary>
        private bool lastStatus = LocalData.IsNetOk;

        private Timer timer;

        [Parameter]
        public string Class { get; set; }
        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Stops the timer when the component is removed so the callback no longer touches it. Any
        /// exception during disposal is caught and ignored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (timer != null)
                {
                    timer.Dispose();
                }
            }
            catch
            { }
        }


        protected override Task OnInitializedAsync()
        {
            timer?.Dispose();
            // A due time of 0 makes the callback fire at once and then every 3000 ms. It runs on a
            // thread-pool thread, so StateHasChanged is marshalled through InvokeAsync onto the
            // renderer's context.
            timer = new Timer(async (stateInfo) =>
            {
                if (lastStatus != LocalData.IsNetOk)
                {
                    lastStatus = LocalData.IsNetOk;
                    await InvokeAsync(StateHasChanged);
                }

            }, new AutoResetEvent(false), 0, 3000);

            return base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (lastStatus)
            {
                builder.AddMarkupContent(0, "<div class=\"m-navbar__icon-btn\"><i class=\"iconfont icon-network-online\"></i></div>");
                return;
            }
            builder.AddMarkupContent(1, "<div class=\"m-navbar__icon-btn\"><i class=\"iconfont icon-network-offline\"></i></div>");
        }

    }
}
