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
    /// 打开时的风格
    /// </summary>
    private int originalStyle;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        originalStyle = localConfig.SnackOrderPageStyle;
    }

    /// <summary>
    /// Cancel restores the style that was set when the dialog opened, reverting any card selection
    /// written into the shared localConfig.
    /// </summary>
    private async Task OnCancel()
    {
        localConfig.SnackOrderPageStyle = originalStyle;
        await Close(originalStyle);
    }

    private async Task OnConfirm()
    {
        await Close(localConfig.SnackOrderPageStyle);
    }
}
