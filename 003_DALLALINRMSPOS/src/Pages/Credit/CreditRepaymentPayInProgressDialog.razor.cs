/*
 * Runs a credit repayment barcode payment as soon as the dialog first renders, then closes the
 * dialog with a CreditRepaymentResponseModel. ScanBarcode checks the amount and barcode type and
 * submits the payment. If that call does not report success, it polls the trade status under a
 * CancellationTokenSource that CancelPay can cancel. The cancel button appears only after
 * SetShowCancel sets showCancel, just before polling starts, so cancelling is offered only while
 * polling. Each path past the reentry guard ends in a call to Close.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Win32;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Drawing.Text;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using ZXing;
using ZXing.Common;

namespace DALLALIN.RMS.POS.Pages.Credit;

public class CreditRepaymentPayInProgressDialog : BaseDialog<CreditRepaymentResponseModel>
{
    /// <summary>
    /// Stays false until polling begins; BuildRenderTree renders the footer with the cancel button
    /// only when it is true.
    /// </summary>
    private bool showCancel = false;

    /// <summary>
    /// Null until just before the status search, and CancelPay uses null to mean no payment is in
    /// progress.
    /// </summary>
    private CancellationTokenSource cancellationToken;

    [Parameter]
    public CreditRepaymentPayParamModel ParamModel { get; set; }

    /// <summary>
    /// Set on the first run and never reset, so each dialog instance makes at most one payment
    /// attempt.
    /// </summary>
    private bool _isProcessing = false;

    protected override bool EnabledShortcutKey => false;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await ScanBarcode();
        }

        await base.OnAfterRenderAsync(false);
    }

    private string tipMsg = "支付中...";

    private async Task ScanBarcode()
    {
        // Starts as an empty model, so every early Close returns a default response.
        CreditRepaymentResponseModel result = new();
        if (_isProcessing) return;
        _isProcessing = true;
        if (!string.IsNullOrWhiteSpace(ParamModel.BarCode))
        {
            // Zero or negative amounts are rejected before the barcode is classified, and the
            // dialog closes with the empty result.
            if (ParamModel.OperationAmount <= 0)
            {
                await AlertDialog.ShowErrorMessage("支付金额必需大于0");
                await Close(result);
                return;
            }
            // The detected type is stored on ParamModel so the payment service receives it; 0
            // means the barcode was not recognised.
            ParamModel.PaymentAccountType = (long)DALLALIN.RMS.Business.BusinessLogicBiz
                .GetBarcodeType(ParamModel.BarCode);
            if (ParamModel.PaymentAccountType == 0)
            {
                await AlertDialog.ShowErrorMessage("支付码输入错误");
                await Close(result);
                return;
            }
            await InvokeInLoadingWithLoadingTimer(
                async () =>
                {
                    try
                    {
                        result = await new DALLALIN.RMS.Business.Services.Credit.CreditService().CreditRepaymentPayAsync(ParamModel);
                        // Only PaymentSuccessful closes here; any other status, or any exception
                        // other than MessageException, falls through to the status search below.
                        if (result.PayStatus == PayStatus.PaymentSuccessful)
                        {
                            await Close(result);
                            return;
                        }
                    }
                    catch (MessageException ex)
                    {
                        await AlertDialog.ShowErrorMessage(ex.Message);
                        await Close(result);
                        return;
                    }
                    catch (Exception)
                    {
                    }
                    // The token is created before the button is shown, so CancelPay always has a
                    // token once the button is visible.
                    cancellationToken = new CancellationTokenSource();
                    SetShowCancel();
                    try
                    {
                        // Whatever status the search returns is passed straight to Close.
                        result = await new DALLALIN.RMS.Business.Services.Credit.CreditService().CreditRepaymentPaySearchAsync(ParamModel.TradeNo, cancellationToken.Token);
                        await Close(result);
                        return;
                    }
                    catch (MessageException ex)
                    {
                        await AlertDialog.ShowErrorMessage(ex.Message);
                        // Result still holds what the first payment call returned, or the empty
                        // model if that call threw.
                        await Close(result);
                        return;
                    }
                    catch (Exception)
                    {
                        await AlertDialog.ShowErrorMessage("还款支付失败");
                        await Close(result);
                        return;
                    }
                });
            return;
        }
        else
        {
            await Close(result);
            return;
        }
    }

    /// <summary>
    /// StateHasChanged is needed because this runs inside the loading callback rather than a UI
    /// event, so nothing else would trigger a re-render.
    /// </summary>
    private void SetShowCancel()
    {
        this.showCancel = true;
        StateHasChanged();
    }


    private async Task CancelPay()
    {
        if (cancellationToken != null)
        {
            var confirm = await AlertDialog.ShowConfirm("您确定需要撤销？");
            // Any answer other than Yes leaves the dialog open and the poll uncancelled.
            if (confirm != DialogResult.Yes)
            {
                return;
            }

            // This only signals the token; the dialog is closed by ScanBarcode once the search
            // returns or throws.
            cancellationToken.Cancel();
        }
        else
        {
            // With no token there is nothing to cancel, so the dialog reports this and closes with
            // an empty model.
            await AlertDialog.ShowErrorMessage("当前未支付");
            await Close(new CreditRepaymentResponseModel());
        }
    }

    /// <summary>
    /// Always renders the spinner and tipMsg; the footer block with sequence numbers 14 to 24 is
    /// added only when showCancel is true.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal b-scan-pay-tip-modal");
        builder.AddAttribute(2, "data-flag", "CreditRepaymentPayInProgressDialog");
        builder.AddAttribute(3, "b-5ld7in467y");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__body b-scan-pay-tip-modal__body");
        builder.AddAttribute(6, "b-5ld7in467y");
        builder.AddMarkupContent(7, "<div class=\"pay-loading\" b-5ld7in467y><div class=\"pay-loading__container\" b-5ld7in467y><i class=\"iconfont icon-spin pay-loading__icon\" b-5ld7in467y></i></div></div>\r\n\r\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "b-scan-pay-tip-modal__text  b-scan-pay-tip-modal__text--color-pedding ");
        builder.AddAttribute(10, "b-5ld7in467y");
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "b-5ld7in467y");
        builder.AddContent(13, tipMsg);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (showCancel)
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__footer");
            builder.AddAttribute(16, "b-5ld7in467y");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "b-scan-pay-tip-modal__btns");
            builder.AddAttribute(19, "b-5ld7in467y");
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "class", "b-scan-pay-tip-modal__btn");
            // Passing this as the receiver makes the component re-render after CancelPay
            // completes.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelPay));
            builder.AddAttribute(23, "b-5ld7in467y");
            builder.AddMarkupContent(24, "撤销支付");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
