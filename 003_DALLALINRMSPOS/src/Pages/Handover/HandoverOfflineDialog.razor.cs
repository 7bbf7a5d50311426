/*
 * Offline notice during shift handover: refreshing waits three seconds under a loading indicator,
 * then closes with No only if LocalData reports the network ok, while confirming closes with Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.Web.WebView2.Core;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Pages.Handover;

/// <summary>
/// HandoverOffline 交班页面离线弹框
/// </summary>
public partial class HandoverOfflineDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 重新获取网络信息, 调用的位置时刷新网络按钮
    /// </summary>
    private async Task OnResetNet()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // A fixed wait comes before the recheck, and if the network is still down the dialog
            // stays open.
            await Task.Delay(3000);
            //再判断网络状态
            if (LocalData.IsNetOk) await Close(DialogResult.No);
        }, "正在检测网络");
    }

    /// <summary>
    /// 离线统计
    /// </summary>
    /// <returns></returns>
    private async Task OnClickConfirm()
    {
        await Close(DialogResult.Yes);
    }
}
