/*
 * Shows the reserve fee change log handed in by the caller as a dialog, with no loading or sorting
 * of its own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Handover;

namespace DALLALIN.RMS.POS.Pages.Handover
{
    /// <summary>
    /// 备用金修改记录弹窗（交班详情的“修改日志”）
    /// </summary>
    public partial class ReserveFeeLogDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 备用金修改记录（调用方已按修改时间倒序）
        /// </summary>
        [Parameter]
        public List<ReserveFeeLogViewModel> ReserveFeeLogList { get; set; } = new List<ReserveFeeLogViewModel>();

        private async Task OnClose()
        {
            // Closing only ever reports DialogResult.Close, since the dialog edits nothing.
            await Close(DialogResult.Close);
        }
    }
}
