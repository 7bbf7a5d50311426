/*
 * Dialog that warns about a booking table conflict. It shows the table name, the time description
 * and the conflicting orders passed in as parameters. Closing or cancelling ends the dialog with
 * No. Ignoring the conflict ends it with Yes, but only after a permission check passes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.POS.Components.Cores;
using SqlSugar;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    /// <summary>
    /// 餐位冲突提醒
    /// </summary>
    public partial class BookingTableConflictDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 桌位名称
        /// </summary>
        [Parameter]
        public string TableName { get; set; }

        /// <summary>
        /// 预订时间描述
        /// </summary>
        [Parameter]
        public string ShowTimeDesc { get; set; }

        /// <summary>
        /// 冲突预订单集合
        /// </summary>
        [Parameter]
        public List<BookingConflictOrderViewModel> ConflictOrders { get; set; } = new();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Any close without an explicit result reports No, the same as cancelling.
        /// </summary>
        public override async Task Close()
        {
            await base.Close(DialogResult.No);
        }

        private async Task OnCancel()
        {
            await Close(DialogResult.No);
        }

        private async Task OnIgnoreConflict()
        {
            //需要权限
            if (!await RightVerifyPower(PosOperateType.忽略预订冲突))
            {
                // If the permission check fails, the dialog stays open and returns no result.
                return;
            }

            // Yes tells the caller to go ahead with the booking despite the conflict.
            await Close(DialogResult.Yes);
        }
    }
}
