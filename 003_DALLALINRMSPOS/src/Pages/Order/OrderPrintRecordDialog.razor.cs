/*
 * Dialog that takes a list of order IDs for print records and closes through the base dialog.
 */
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RMS.POS.Pages.Order
{
    /// <summary>
    /// 订单打印记录弹窗
    /// </summary>
    public partial class OrderPrintRecordDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 订单ID列表
        /// </summary>
        [Parameter]
        public List<long> OrderIds { get; set; } = new List<long>();

        /// <summary>
        /// Because this is async void, callers cannot await the close or catch its exceptions.
        /// </summary>
        public async void CloseDialog()
        {
            await base.Close();
        }
    }
}
