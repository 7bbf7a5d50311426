/*
 * Asks how to handle a deposit. OnDirectCancel closes this dialog with Yes, while OnGoToOrder
 * opens the full-screen order dialog on top without closing this one.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Order;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    public partial class DepositRefundConfirmDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 订金详情
        /// </summary>
        [Parameter]
        public DepositOrderDetailViewModel Detail { get; set; } = null!;

        public async Task OnDirectCancel()
        {
            await Close(DialogResult.Yes);
        }

        public async Task OnGoToOrder()
        {
            var option = new DialogCompOption
            {
                Title = "",
                Size = Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>(),
                OnShownAsync = async (BaseDialog currentDialog) =>
                {
                    if (currentDialog is OrderIndexDialog dialogComp)
                    {
                        // Once the order dialog is shown, it is switched to tab "1" for the
                        // deposit's ConsumptionNumber. The type check skips this for any other
                        // dialog.
                        dialogComp.SetTabIndex("1", Detail.ConsumptionNumber);
                    }
                    await Task.CompletedTask;
                }
            };

            // The order dialog's result is ignored, and this dialog stays open after it returns.
            await AlertDialog.ShowDialog<OrderIndexDialog, DialogResult>(option);
        }
    }
}
