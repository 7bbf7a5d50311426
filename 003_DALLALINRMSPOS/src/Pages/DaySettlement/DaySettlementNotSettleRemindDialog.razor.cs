/*
 * Warns during day settlement that NotSettleOrderNum orders are still unsettled, and hands the
 * user's choice back to the caller. Confirm closes with DialogResult.Yes. Cancel and go-to-settle
 * close with No, and go-to-settle also opens the order list with a preset status filter.
 */
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Pages;
using DALLALIN.RMS.POS.Pages.Order;

namespace DALLALIN.RMS.POS.Pages.DaySettlement
{
    /// <summary>
    /// 日结未结账提示dialog
    /// </summary>
    public partial class DaySettlementNotSettleRemindDialog : BaseDialog<DialogResult>
    {   /// <summary>
        /// 未结账订单数
        /// </summary>
        [Parameter]
        public int NotSettleOrderNum { get; set; } = 0;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        private async Task GoSettle()
        {
            await Close(DialogResult.No);
            // The static filter is set before the navigation call, so it is already in place when
            // the order page opens.
            ShopOrderPage.InitFilterOrderStatus = 1;
            NavigateToPage(@$"/order-index/1");
        }


        private async Task OnCancel()
        {
            await Close(DialogResult.No);
        }
        
        
        private async Task OnConfirm()
        {
            await Close(DialogResult.Yes);
        }
    }
}
