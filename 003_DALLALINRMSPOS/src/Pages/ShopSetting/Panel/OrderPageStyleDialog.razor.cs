using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// 点单界面风格 弹窗
/// </summary>
public partial class OrderPageStyleDialog : BaseDialog<int>
{
    /// <summary>
    /// 本地配置
    /// </summary>
    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

    /// <summary>
    /// Cancel returns the current style too, and the card clicks already wrote it into the shared
    /// localConfig, so cancelling never reverts a selection.
    /// </summary>
    private async Task OnCancel()
    {
        await Close(localConfig.SnackOrderPageStyle);
    }

    private async Task OnConfirm()
    {
        await Close(localConfig.SnackOrderPageStyle);
    }
}
