/*
 * Shows a dialog for deposit records and opens two kinds of nested dialog from it: a per-record
 * detail dialog and a full-screen deposit collection dialog. The result of each nested dialog
 * decides whether and how this dialog closes. A Yes from the detail dialog closes it with Yes. The
 * collection dialog always closes it, with Yes or No.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.Models.ViewModels.Deposit;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    public partial class DepositCollectionRecordDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Passed on unchanged as InitData to the collection dialog.
        /// </summary>
        [Parameter]
        public DepositInitVModel InitData { get; set; }

        /// <summary>
        /// Defaults to an empty list when the caller supplies none.
        /// </summary>
        [Parameter]
        public List<DepositOrderListViewModel> DepositRecords { get; set; } = new();

        // 显示订金详情
        private async Task ShowDetail(long depositOrderId)
        {
            var option = new DialogCompOption()
            {
                Title = "订金详情",
                IsKeyboard = true,
                Size = Size.Medium,
                ComponentParamters = new()
                {
                    ["DepositOrderId"] = depositOrderId
                }
            };

            var result = await AlertDialog.ShowDialog<DepositDetailDialog, DialogResult>(option);
            // Any result other than Yes leaves this dialog open, so another record can be viewed.
            if (result == DialogResult.Yes)
            {
                await Close(DialogResult.Yes);
            }
        }

        private async Task ShowCollectDepositPage()
        {
            var option = new DialogCompOption()
            {
                Title = "",
                Size = Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new()
                {
                    ["InitData"] = InitData,
                    ["CheckCustomerInfo"] = true,
                    ["OnlyPayDeposit"] = true
                }
            };

            // A null response is treated as a cancel.
            var result = await AlertDialog.ShowDialog<DepositIndexDialog, DepositOrderResponseModel>(option);
            // Unlike ShowDetail, a cancel here still closes this dialog, but with No.
            if (result != null)
            {
                // 用户点击了收订金按钮，关闭当前对话框并返回结果
                await Close(DialogResult.Yes);
            }
            else
            {
                // 用户取消了操作
                await Close(DialogResult.No);
            }
        }
    }
}
