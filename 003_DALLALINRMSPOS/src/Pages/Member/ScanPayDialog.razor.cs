/*
 * A scan-to-pay dialog that waits for a payment code from the scanner, checks its length, and
 * returns the payment model carrying that code. Scanner input arrives through OnScanReceive and
 * passes to OnScanInput, which screens the length, stores the code in ParamModel, and calls
 * Submit. Submit checks the stored code again and closes with the model. A button switches to a
 * manual-entry dialog with the same model and closes this one with whatever that dialog returns.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Point = System.Drawing.Point;
namespace DALLALIN.RMS.POS.Pages.Member;

public class ScanPayDialog : BaseDialog<ConfirmPaymentResponse>
{
    private const string CssScope = "b-af0larfx7z";

    [Parameter]
    public ConfirmPaymentResponse ParamModel { get; set; }

    /// <summary>
    /// Enter is not registered as a shortcut here; submission comes from a scan or the manual-entry
    /// path.
    /// </summary>
    protected override bool RegisterEnterShortcutKey => false;

    /// <summary>
    /// Opts this dialog in to scanner input, so OnScanReceive is called with scanned values.
    /// </summary>
    protected override bool HandleScanReceive { get; } = true;
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The device-origin flag is ignored; every scan is treated the same way.
    /// </summary>
    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        await InvokeAsync(async () =>
        {

            await OnScanInput(scanValue);
        });
    }

    private async Task OnScanInput(string value)
    {
        // Blank input or fewer than 10 characters is dropped silently with no message. Input of 10
        // to 15 characters gets an unrecognised-code error. For example, 8 characters is ignored,
        // 12 shows the error, and 18 continues.
        if (string.IsNullOrWhiteSpace(value) || value.Length < 10) return;
        if (value.Length < 16)
        {
            await AlertDialog.ShowErrorMessage("无法识别的付款码");
            return;
        }
        // The shared ParamModel is mutated before Submit re-validates it.
        ParamModel.IsPay=true;
        ParamModel.BarCode= value;
        await Submit();
    }

    private async Task ChangeToInput()
    {
        // Hands the same ParamModel instance to the manual-entry dialog.
        var paraments = new DialogCompOption()
        {
            Title = "扫码支付",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
                            {
                                { "ParamModel", ParamModel }
                            }
        };
        var rs = await AlertDialog.ShowDialog<ScanPayInputDialog, ConfirmPaymentResponse>(paraments);
        // This dialog closes with the manual dialog's result, whatever it is, so the caller gets a
        // single result.
        await Close(rs);
    }

    /// <summary>
    /// Checks BarCode again: blank shows a prompt, and a trimmed length under 15 shows an error.
    /// Either case leaves the dialog open. A code scanned through OnScanInput already has 16 or
    /// more raw characters, though trimming can shorten it.
    /// </summary>
    public override async Task Submit()
    {
        await Invoke(async () =>
        {
            if (string.IsNullOrWhiteSpace(ParamModel.BarCode))
            {
                await AlertDialog.ShowErrorMessage("请输入付款码！");
                return;
            }
            if (ParamModel.BarCode.Trim().Length < 15)
            {
                await AlertDialog.ShowErrorMessage("付款码错误！");
                return;
            }
            await Close(ParamModel);
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal b-scan-pay-modal");
        builder.AddAttribute(2, "data-flag", "ScanPayDialog");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>扫码支付</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body");
        builder.AddAttribute(15, CssScope);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "b-scan-pay");
        builder.AddAttribute(18, CssScope);
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "b-scan-pay__amount");
        builder.AddAttribute(21, CssScope);
        // Shows the amount to be paid as read-only content; this dialog does not edit it.
        builder.AddContent(22, ParamModel.PayAmount);
        builder.CloseElement();
        builder.AddMarkupContent(23,
            $"<div class=\"b-scan-pay__title\" {CssScope}>请顾客出示付款码，对准扫码口</div>" +
            $"<img class=\"b-scan-pay__image\" src=\"/images/pay/scan_pay.png\" {CssScope}>" +
            $"<div class=\"b-scan-pay__support\" {CssScope}>当前支持微信/支付宝/云闪付</div>");
        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "class", "m-btn m-btn--default m-btn--xl b-scan-pay__enter-btn");
        // The only button in the body opens the manual code entry dialog.
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeToInput));
        builder.AddAttribute(27, CssScope);
        builder.AddContent(28, "输入顾客付款码");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
