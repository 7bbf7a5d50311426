using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    public partial class DepositPayInProgressDialog
    {
        private string tipMsg = "支付中...";
        private bool showCancel = false;
        [Parameter]
        public DepositOrderCreateModel ParamModel { get; set; }
        private CancellationTokenSource cancellationToken;

        /// <summary>
        /// ScanBarcode runs from the first render, and this flag keeps it from running twice, which
        /// would charge the same deposit twice.
        /// </summary>
        private bool _isProcessing = false; // Add this flag to prevent multiple executions

        protected override bool EnabledShortcutKey { get; } = false;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await ScanBarcode();
            }
            await base.OnAfterRenderAsync(false);
        }

        private async Task ScanBarcode()
        {
            if (_isProcessing)
            {
                return; // Exit if already processing
            }
            _isProcessing = true; // Set the flag to indicate processing has started
            // Every exit closes the dialog with a result, so the caller always receives a model,
            // even when it is empty.
            var result = new DepositOrderResponseModel(); // 声明并初始化 result
            var barcode = ParamModel.BarCode;
            // 判断是否为空
            if (string.IsNullOrWhiteSpace(barcode))
            {
                await Close(result); // 关闭并返回 result
                return; // Exit if the barcode is empty
            }
            // A zero or negative amount is rejected before the barcode type is looked up.
            if (ParamModel.OperationAmount <= 0m)
            {
                await AlertDialog.ShowErrorMessage("支付金额必需大于0");
                await Close(result); // 关闭并返回 result
                return;
            }

            // A barcode type of 0 marks a code not recognised as a payment code, so validation
            // stops here before any charge is sent.
            ParamModel.PaymentAccountType = (long)BusinessLogicBiz.GetBarcodeType(barcode);
            if (ParamModel.PaymentAccountType == 0)
            {
                await AlertDialog.ShowErrorMessage("支付码输入错误");
                await Close(result); // 关闭并返回 result
                return; // Exit if the barcode type is invalid
            }
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                try
                {
                    result = await new DepositService().DepositOrderPayAsync(ParamModel);

                    // 检查成功支付
                    if (result.Status == DepositOrderStatus.Paid)
                    {
                        await Close(result); // 关闭并返回 result
                        return; // Exit after successful payment
                    }
                }
                catch (MessageException ex)
                {

                    await AlertDialog.ShowErrorMessage(ex.Message);
                    await Close(result); // 关闭并返回 result
                    return; // Exit after showing error
                }
                catch (Exception)
                {
                    // Other exceptions fall through to querying the payment status
                }


                // If we reach here, set to show cancel and retry querying the payment status
                cancellationToken = new CancellationTokenSource();
                await SetShowCancel();

                try
                {
                    // Only cancelling the token (CancelPay) or this call returning or throwing
                    // ends the status poll, and every outcome closes the dialog.
                    result = await new DepositService().DepositOrderPaySearchAsync(
                        ParamModel.TradeNo,
                        cancellationToken);
                    await Close(result); // 关闭并返回 result
                }
                catch (MessageException ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                    await Close(result); // 关闭并返回 result
                }
                catch (Exception)
                {
                    await AlertDialog.ShowErrorMessage("订金支付失败");
                    await Close(result); // 关闭并返回 result
                }

            }, "加载中，请稍候...");


        }

        private async Task SetShowCancel()
        {
            showCancel = true;
            // The change happens inside the loading callback, not in an event handler, so the
            // render has to be requested here for the cancel button to show.
            StateHasChanged();
        }

        private async Task CancelPay()
        {
            if (cancellationToken != null)
            {
                var dret = await AlertDialog.ShowConfirm("您确定需要撤销？", "操作提示");
                // Any answer but Yes leaves the dialog open and the poll running; only Yes cancels
                // it.
                if (dret != DialogResult.Yes)
                {

                    return; // 如果用户取消了支付，直接退出方法
                }
                // 取消支付
                cancellationToken.Cancel();
            }
            else
            {
                await AlertDialog.ShowErrorMessage("当前未支付");
                await Close(new DepositOrderResponseModel());
            }
        }
    }
}
