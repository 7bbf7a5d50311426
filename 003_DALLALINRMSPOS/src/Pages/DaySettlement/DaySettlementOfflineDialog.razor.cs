/*
 * Tells the user the device is offline during day settlement. Confirm closes with
 * DialogResult.Yes, while retry checks the network again.
 */
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RMS.POS.Pages.DaySettlement
{
    public partial class DaySettlementOfflineDialog : BaseDialog<DialogResult>
    {
        private async Task OnResetNet()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Waits a fixed 3 seconds behind the loading indicator, then reads
                // LocalData.IsNetOk once. If the device is still offline, the dialog stays open
                // for another retry.
                await Task.Delay(3000);
                if (LocalData.IsNetOk)
                {
                    // 网络好了关闭提示
                    await Close(DialogResult.No);
                }
            }, "正在检测网络");
        }

        private async Task OnClickConfirm()
        {
            await Close(DialogResult.Yes);
        }
    }
}
