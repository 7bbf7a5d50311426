/*
 * Takes the scan-pay step of a credit repayment. It reads a payment code from the scanner and
 * hands ParamModel to an in-progress dialog, whose result closes this one. The user can also
 * switch to a manual-input dialog or change the amount. ChangeScanPayAmount rewrites the amount
 * fields of the shared ParamModel, so the dialogs opened later see the new values.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    public partial class CreditRepaymentScanPayDialog
    {
        /// <summary>
        /// 还款支付参数
        /// </summary>
        [Parameter]
        public CreditRepaymentPayParamModel ParamModel { get; set; }

        /// <summary>
        /// The amount to repay as it was when the dialog opened. It is offered as the starting
        /// value when the amount is edited, and edits do not change it.
        /// </summary>
        decimal maxRepayment = 0;

        /// <summary>
        /// 注册了处理扫码枪扫码消息时，手动测仓都会回调。无论是自己还是别的对话框注册的
        /// 如果还需要实现自动提交功能，这里需要设置为true，否则设置为false。默认为false
        /// </summary>
        protected override bool HandleScanReceive => true; // 开启后，扫码枪直接输入也OK了

        protected override bool RegisterEnterShortcutKey => false;

        protected override async Task OnInitializedAsync()
        {
            // ParamModel must be set before initialization, or this line throws.
            maxRepayment = ParamModel.RepaymentAmount;

            await base.OnInitializedAsync();
        }

        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            // InvokeAsync runs the handler on the component's dispatcher, since scan callbacks may
            // arrive from outside the render context. isFromRegisterDevice is not used.
            await InvokeAsync(async () =>
            {
                await OnScanInput(scanValue);
            });
        }

        private async Task OnScanInput(string value)
        {
            // Input under 10 characters is dropped silently as noise.
            if (value.IsNullOrWhiteSpace() || value.Length < 10)
            {
                return;
            }

            // Input of 10 to 15 characters is reported as unrecognised. Only 16 or more characters
            // reach Submit.
            if (value.Length < 16)
            {
                await AlertDialog.ShowErrorMessage("无法识别的付款码");
                return;
            }

            ParamModel.BarCode = value;

            await Submit();
        }

        private async Task ChangeToInput()
        {
            var d = new DialogCompOption()
            {
                Title = "扫码支付",
                FullScreen = true,
                ComponentParamters = new Dictionary<string, object?>
            {
                { nameof(CreditRepaymentScanPayInputDialog.PayAmount), ParamModel.OperationAmount },{ "ParamModel", ParamModel }
            },

            };
            var addVipResult = await AlertDialog.ShowDialog<CreditRepaymentScanPayInputDialog, CreditRepaymentResponseModel>(d);
            // Whatever the input dialog returns, including a null result, becomes this dialog's
            // result.
            await Close(addVipResult);
        }

        public override async Task Submit()
        {
            await Invoke(async () =>
            {
                if (string.IsNullOrWhiteSpace(ParamModel.BarCode))
                {
                    await AlertDialog.ShowErrorMessage("请输入付款码！");
                    return;
                }

                // The length is checked after Trim, which allows a 15-character code typed by
                // hand. Scanned codes are already at least 16 characters long.
                if (ParamModel.BarCode.Trim().Length < 15)
                {
                    await AlertDialog.ShowErrorMessage("付款码错误！");
                    return;
                }

                var d = new DialogCompOption()
                {
                    Title = "",
                    FullScreen = true,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        { "ParamModel", ParamModel }
                    },

                };
                var addVipResult = await AlertDialog.ShowDialog<CreditRepaymentPayInProgressDialog, CreditRepaymentResponseModel>(d);
                // This dialog closes only after the in-progress dialog returns, and passes its
                // response back to the caller unchanged.
                await Close(addVipResult);
            });
        }

        private async Task ChangeScanPayAmount()
        {
            var d = new DialogCompOption()
            {
                Title = "修改收款金额",
                FullScreen = true,
                ComponentParamters = new Dictionary<string, object?>
                {
                    { nameof(ScanPayAmountDialog.PayAmount), maxRepayment }
                },

            };
            var result = await AlertDialog.ShowDialog<ScanPayAmountDialog, decimal>(d);
            // A result of zero or less, such as a cancelled dialog, leaves the amounts unchanged.
            if (result > 0)
            {
                ParamModel.OperationAmount = result;
                ParamModel.ActualAmount = ParamModel.OperationAmount;
                // With an entered 80 and a DiscountAmount of 5, OperationAmount and ActualAmount
                // become 80 and RepaymentAmount becomes 85.
                ParamModel.RepaymentAmount = ParamModel.ActualAmount + ParamModel.DiscountAmount;

            }
        }
    }
}
