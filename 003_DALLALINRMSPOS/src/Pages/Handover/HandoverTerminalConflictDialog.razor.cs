/*
 * Each button closes the conflict dialog with a different result: cancel closes with
 * DialogResult.No and confirm with DialogResult.Yes.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Handover;

/// <summary>
/// 交班设备冲突弹窗
/// </summary>
public partial class HandoverTerminalConflictDialog : BaseDialog<DialogResult>
{
    private async Task OnCancel()
    {
        await Close(DialogResult.No);
    }

    private async Task OnConfirm()
    {
        await Close(DialogResult.Yes);
    }
}
