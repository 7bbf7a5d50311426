/*
 * Shows a reminder during day settlement that lists the staff whose shift handover is still
 * pending, passed in through HandoverList. Both buttons close the dialog with DialogResult.No, so
 * the caller never gets Yes from it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Pages.DaySettlement
{
    /// <summary>
    /// 日结未交班弹窗
    /// </summary>
    public partial class DaySettlementNotHandoverRemindDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 待交班别人员列表
        /// </summary>
        [Parameter]
        public List<PosHandoverInfo> HandoverList { get; set; } = new List<PosHandoverInfo>();


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        private async Task OnCancel()
        {
            await Close(DialogResult.No);
        }


        private async Task OnConfirm()
        {   
            await Close(DialogResult.No);
            // Navigation runs only after the dialog has closed, and sends the user to the handover
            // page.
            NavigateToPage(@$"/handover-index");
        }
    }
}
