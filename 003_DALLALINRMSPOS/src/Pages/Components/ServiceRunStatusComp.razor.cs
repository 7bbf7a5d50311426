/*
 * Shows the running state of the local service and refreshes it every 2 seconds by re-rendering
 * from LocalData.ServiceRunStatus. The component does not poll the service itself; a timer started
 * in OnInitializedAsync calls StateHasChanged through InvokeAsync so the render runs on the
 * renderer's context. When the status is Running, it offers a restart button behind a confirmation
 * dialog. When the status is NoInstalled, it offers an install button. Both actions run inside a
 * loading overlay through LocalServiceChecker.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;

using System;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Threading.Timer;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class ServiceRunStatusComp : BaseComponent, IDisposable
    {
        private const string CssScope = "b-y0fqvtqwoi";

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }

        private Timer timer;
        private bool existsServiceZip = false;

        /// <summary>
        /// Stops the refresh timer so it no longer re-renders a disposed component; any exception
        /// thrown while disposing is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (timer != null)
                {
                    timer.Dispose();
                }
                timer = null;
            }
            catch { }
        }

        protected override Task OnInitializedAsync()
        {
            // Disposes any existing timer before creating a new one, so a repeated initialization
            // does not leave two timers running.
            timer?.Dispose();
            // Fires immediately and then every 2000 ms. Each tick only re-renders, and the status
            // text comes from whatever LocalData.ServiceRunStatus holds at that moment.
            timer = new Timer(async stateInfo => { await this.InvokeAsync(() => this.StateHasChanged()); }, new AutoResetEvent(false), 0, 2000);
            existsServiceZip = System.IO.File.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WinService.Zip"));

            return base.OnInitializedAsync();
        }

        private async Task ReStartService()
        {
            // Any answer other than Yes, including closing the dialog, cancels the restart.
            if (await AlertDialog.ShowConfirm("重启服务可能需要10多秒时间，确定要重启服务吗？", "操作提示") != DialogResult.Yes)
            {
                return;
            }

            await this.InvokeInLoading(async () =>
            {
                await LocalServiceChecker.RestartService();

                // Re-renders right after the restart call instead of waiting up to 2 seconds for
                // the next timer tick.
                this.StateHasChanged();
            }, "重启服务中...");
        }

        private async Task InsertService()
        {
            await this.InvokeInLoading(async () =>
            {
                await LocalServiceChecker.InstallService();
            }, "安装服务中...");
        }

        private static string GetStatusText(LocalData.MyServiceControllerStatus status)
        {
            // Maps each service state to its display text; any state not listed falls through to
            // the unknown-state text.
            return status switch
            {
                LocalData.MyServiceControllerStatus.PausePending => "暂停中...",
                LocalData.MyServiceControllerStatus.StopPending => "停止中...",
                LocalData.MyServiceControllerStatus.Paused => "已暂停",
                LocalData.MyServiceControllerStatus.Running => "运行中",
                LocalData.MyServiceControllerStatus.StartPending => "启动中...",
                LocalData.MyServiceControllerStatus.Stopped => "已暂停",
                LocalData.MyServiceControllerStatus.Unknown => "未知状态",
                LocalData.MyServiceControllerStatus.NoInstalled => "未安装",
                _ => "未知状态",
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "service");
            builder.AddAttribute(2, "data-flag", "ServiceRunStatusComp");
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, "<span b-y0fqvtqwoi>\r\n        本机服务运行状态:\r\n    </span>\r\n    ");

            builder.OpenElement(5, "span");
            // Appends the enum name as a class modifier, so each status can be styled separately.
            builder.AddAttribute(6, "class", "service__statu service__statu--" + LocalData.ServiceRunStatus.ToString());
            builder.AddAttribute(7, CssScope);
            builder.AddContent(8, GetStatusText(LocalData.ServiceRunStatus));
            builder.CloseElement();

            // Only Running and NoInstalled show an action button; every other state shows the
            // status text alone.
            if (LocalData.ServiceRunStatus == LocalData.MyServiceControllerStatus.Running)
            {
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "class", "service__btn");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReStartService));
                builder.AddAttribute(12, CssScope);
                builder.AddMarkupContent(13, "点击重启服务");
                builder.CloseElement();
            }
            else if (LocalData.ServiceRunStatus == LocalData.MyServiceControllerStatus.NoInstalled)
            {
                builder.OpenElement(14, "button");
                builder.AddAttribute(15, "class", "service__btn service__btn--insert-service");
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InsertService));
                builder.AddAttribute(17, CssScope);
                builder.AddMarkupContent(18, "点击安装服务");
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
