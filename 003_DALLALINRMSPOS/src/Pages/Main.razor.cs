/*
 * Main POS page that listens for named message events, shows notices and toasts, logs the user
 * out, and exits the application. OnInitializedAsync registers every handler with MsgEvent, and
 * DisposeAsync removes the same set, so the two lists must be kept in step. Handlers that touch
 * the UI run through InvokeAsync, and toasts are drawn by JavaScript functions called through
 * jsRuntime. After the first render, MainApp is notified that the Blazor page is ready.
 */
using System.Diagnostics.CodeAnalysis;
using BootstrapBlazor.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Console = System.Console;

namespace DALLALIN.RMS.POS.Pages
{
    public partial class Main : BasePage
    {
        private static SemaphoreSlim asyncUpgradeLock = new SemaphoreSlim(1);
        [Inject]
        IJSRuntime jsRuntime { get; set; }

        [Inject]
        private KeyService keyService { get; set; }

        [Inject]
        [NotNull]
        private ToastService? ToastService { get; set; }

        [Inject]
        [NotNull]
        private MainApp? MainApp { get; set; }

        private bool isVersionUpraging;

        private KeyboardComp keyboard;

        private bool loginDialogIsOpened;

        /// <summary>
        /// Writes the exception to the console and the shared log, then returns an already
        /// completed task so callers can await it.
        /// </summary>
        private Task OnErrorHandleAsync(ILogger Log, Exception ex)
        {
            Console.WriteLine($"[OnErrorHandleAsync]{ex}");
            LogUtil.Error(ex, "未处理的异常");
            return Task.CompletedTask;
        }

        protected override async Task OnInitializedAsync()
        {
            // Every subscription here has a matching RemoveListener in DisposeAsync; a new event
            // needs both, or the disposed page would still be called.
            MsgEvent.Receive("RefreshPage", RefreshPage);
            MsgEvent.Receive("ShowInfoMessage", OnShowInfoMessage);
            MsgEvent.Receive("ShowErrorMessage", OnShowErrorMessage);
            MsgEvent.Receive("NEW_VERSION_MESSAGE_EVENT", UpgrateHandle);
            MsgEvent.Receive("ExitPOS", ExitPos);
            MsgEvent.Receive("LOGIN_OUT", OnLoginOut);
            MsgEvent.Receive("NEW_WCT_ORDER_EVENT", NewWctOrderMessage);
            // Hands keyService a callback that asks the browser whether a text input currently has
            // focus.
            keyService.InitFoucsMonitoring(IsInputFoucs);
            //删除上N天之前的日志
            _ = Task.Run(() =>
            {
                LocalData.DeleteLogFiles(15);
            });
            await base.OnInitializedAsync();
        }

        private async Task NewWctOrderMessage(object? sender, MsgEventArgs e)
        {
            await ToastService!.Information("扫码点餐", "您有一笔新的扫码点餐订单，请及时处理！", true);
        }

        private async Task OnLoginOut(object? sender, MsgEventArgs e)
        {
            // The whole sequence is marshalled onto the renderer's context because it ends by
            // opening a dialog.
            await InvokeAsync(async () =>
            {
                LocalData.ClearCachesProductsPack();
                await Logout();
                // The timeout notice is shown only when Data is the boolean true; any other
                // payload logs out silently. With AutoExitDuration 300 the message reports 300
                // seconds.
                if (e.Data is bool b)
                {
                    if (b)
                    {
                        await AlertDialog.ShowConfirm($"已{DataCache.Instance.GetLocalConfig(DALLALIN.RMS.Common.Platforms.WindowsHelper.GetDeviceSn()).AutoExitDuration}秒没有操作，系统自动注销", "操作提示", showCancel: false);
                    }
                }
            });
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The notification is sent once, on the first render only.
            if (firstRender)
            {
                await MainApp.NotifyBlazorFirstRenderAsync();
            }
        }

        public override async ValueTask DisposeAsync()
        {
            // Listener removal errors are swallowed so base.DisposeAsync still runs.
            try
            {
                MsgEvent.RemoveListener("LOGIN_OUT", OnLoginOut);
                MsgEvent.RemoveListener("RefreshPage", RefreshPage);
                MsgEvent.RemoveListener("ShowInfoMessage", OnShowInfoMessage);
                MsgEvent.RemoveListener("ShowErrorMessage", OnShowErrorMessage);
                MsgEvent.RemoveListener("NEW_VERSION_MESSAGE_EVENT", UpgrateHandle);
                MsgEvent.RemoveListener("ExitPOS", ExitPos);
                MsgEvent.RemoveListener("NEW_WCT_ORDER_EVENT", NewWctOrderMessage);
            }
            catch { }
            await base.DisposeAsync();
        }

        private async Task ExitPos(object? sender, MsgEventArgs e)
        {
            // The dialog result picks the action: 1 logs out only, 2 cleans up and ends the
            // process, and any other value does nothing.
            int result = await AlertDialog.ShowDialog<ExitAppConfigDialog, int>(new DialogCompOption() { Title = "退出", Size = Size.Medium });
            if (result == 1)
            {
                try
                {
                    await Logout();
                }
                catch { }
            }
            else if (result == 2)
            {
                try
                {
                    PosLocalConfigVModel localCfg = DataCache.Instance.GetLocalConfig(DALLALIN.RMS.Common.Platforms.WindowsHelper.GetDeviceSn());
                    // The stored password is cleared only when remembering is off and one is
                    // saved; only that single property is written back.
                    if (!localCfg.RememberPasswordForLogin && !localCfg.LastLoginPassword.IsNullOrWhiteSpace())
                    {
                        localCfg.LastLoginPassword = "";
                        await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localCfg, nameof(localCfg.LastLoginPassword));
                    }
                    await Logout();
                    await WeightUtils.Instance.CloseEngine();
                    
                    await new SystemService().UnInitSnowFlake(DALLALIN.RMS.Models.Enums.System.ClientType.POS, SecurityUtil.ClientId);
                }
                catch { }
                // Runs even if any cleanup step above threw, because the catch swallows the error.
                Environment.Exit(0);
            }
        }


        private async Task<bool> IsInputFoucs()
        {
            // Calls the page's JavaScript function isTextFoucs and awaits its boolean answer.
            return await jsRuntime.InvokeAsync<bool>("isTextFoucs");
        }

        private async Task UpgrateHandle(object? sender, MsgEventArgs e)
        {
            await Task.CompletedTask;
        }


        private async Task RefreshPage(object? sender, MsgEventArgs e)
        {
            await jsRuntime.InvokeVoidAsync("refreshPage");
        }

        private async Task OnShowInfoMessage(object? sender, MsgEventArgs e)
        {
            // Any failure is swallowed so the event sender never sees an exception from showing a
            // toast.
            try
            {
                var msg = e.Data as string;
                if (!msg.IsNullOrWhiteSpace())
                {
                    await InvokeAsync(async () =>
                    {
                        // Type 1 is passed for info. Display time depends on length: up to 10
                        // characters gives 2000 ms, 11 to 19 gives 3000 ms, 20 or more gives 4000
                        // ms; a 15-character message stays 3000 ms.
                        await jsRuntime.InvokeVoidAsync("showToast", msg, 1, msg.Length > 10 && msg.Length < 20 ? 3000 : (msg.Length <= 10 ? 2000 : 4000)).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                }
            }
            catch { }
        }

        private async Task OnShowErrorMessage(object? sender, MsgEventArgs e)
        {
            try
            {
                var msg = e.Data as string;
                if (!msg.IsNullOrWhiteSpace())
                {
                    await InvokeAsync(async () =>
                    {
                        // Same timing rule as the info toast, but with type 2 for an error.
                        await jsRuntime.InvokeVoidAsync("showToast", msg, 2, msg.Length > 10 && msg.Length < 20 ? 3000 : (msg.Length <= 10 ? 2000 : 4000)).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                }
            }
            catch { }
        }
    }
}
