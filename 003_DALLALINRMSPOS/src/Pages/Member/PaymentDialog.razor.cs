/*
 * A payment-amount dialog that pre-fills the amount from the incoming payment model, lets the
 * cashier edit it through a decimal input and an on-screen number keyboard, and returns the same
 * model marked as paid. OnInitializedAsync picks the title and button text from the payment
 * pattern type. After the first render, the input's text is selected. Before each on-screen key
 * press, focus is moved to the input if no text field has it. Submit writes the edited amount back
 * into ParamModel and closes the dialog with it.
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
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALLALIN.RMS.Models.Entitys;
using Point = System.Drawing.Point;
namespace DALLALIN.RMS.POS.Pages.Member;

public class PaymentDialog : BaseDialog<ConfirmPaymentResponse>
{
    private const string CssScope = "b-qyov9gyqes";

    [Parameter]
    public BiPaymentPatternInfo Payment { get; set; }
    [Parameter]
    public ConfirmPaymentResponse ParamModel { get; set; }
    /// <summary>
    /// Set by the component reference capture during rendering, so it is null until the first
    /// render completes.
    /// </summary>
    DallalinInput inputComp;
    string pageDesc = "";
    string buttonDesc = "";

    /// <summary>
    /// Kept as text because the input edits a string; it is parsed back to decimal only in Submit.
    /// </summary>
    string amount;


    protected override async Task OnInitializedAsync()
    {
        // The incoming PayAmount becomes the editable starting value.
        amount = ParamModel.PayAmount.ToStr();
        // Money uses the collection wording. Qzm and OnCredit share the charge-to-account wording.
        // EquityCard and any unlisted type leave the title and button text empty.
        switch ((PaymentPatternType)Payment.PaymentPatternType)
        {
            case PaymentPatternType.Money:
                pageDesc = "本次收款金额";
                buttonDesc = "收款";
                break;
            case PaymentPatternType.Qzm:
            case PaymentPatternType.OnCredit:
                pageDesc = "本次记账金额";
                buttonDesc = "记账";
                break;
            case PaymentPatternType.EquityCard:
                break;
        }
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs only once; the delay comes before asking the input to select its text, and the null
        // check covers the case where the reference was never captured.
        if (firstRender)
        {
            await Task.Delay(100);
            if (inputComp is not null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    /// <summary>
    /// Passed to the number keyboard as BeforSendKey. It asks the page script whether a text field
    /// has focus and, if not, focuses the amount input, so the key lands in the amount field.
    /// </summary>
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
            {
                await inputComp.FocusAsync();
            }
        });
    }
    /// <summary>
    /// Mutates the ParamModel passed in rather than a copy. IsPay is set and the edited text is
    /// converted with ToDecimal before the model is returned as the dialog result.
    /// </summary>
    public override async Task Submit()
    {
        ParamModel.IsPay = true;
        ParamModel.PayAmount = amount.ToDecimal();
        await Close(ParamModel);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", "PaymentDialog");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__title");
        builder.AddAttribute(9, CssScope);
        builder.AddContent(10, pageDesc);
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "m-modal__close-btn");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(14, CssScope);
        builder.AddMarkupContent(15, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-modal__body");
        builder.AddAttribute(18, CssScope);
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "m-keypad-input m-keyboard-modal__keypad-input");
        builder.AddAttribute(21, CssScope);
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "m-keypad-input__content");
        builder.AddAttribute(24, CssScope);
        builder.OpenComponent<DallalinInput>(25);
        builder.AddComponentParameter(26, "Class", "m-keypad-input__dallalin-stepper");
        builder.AddComponentParameter(27, "PlaceHolder", "请输入金额");
        // The input limits the amount to between 0 and 99999999.99 and accepts decimal text.
        builder.AddComponentParameter(28, "Min", "0");
        builder.AddComponentParameter(29, "ShowClear", true);
        builder.AddComponentParameter(30, "Max", "99999999.99");
        // Value updates fire on each input event, so amount follows every keystroke or keyboard
        // press.
        builder.AddComponentParameter(31, "UseInputEvent", true);
        builder.AddComponentParameter(32, "InputType", DallalinInput.DallalinInputType.Decimal);
        builder.AddComponentParameter(33, "KeyBoardType", KeyBoardType.Null);
        builder.AddComponentParameter(34, "Value", amount);
        builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => amount = value));
        builder.AddComponentReferenceCapture(36, component => inputComp = (DallalinInput)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenComponent<NumberKeyboardCompForSystem>(37);
        builder.AddComponentParameter(38, "Class", "m-keyboard-modal__keyboard");
        builder.AddComponentParameter(39, "BeforSendKey", new Func<Task>(OnBeforSendKey));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "m-modal__footer");
        builder.AddAttribute(42, CssScope);
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(45, CssScope);
        builder.OpenElement(46, "button");
        builder.AddAttribute(47, "class", "m-modal__btn m-modal__btn--primary");
        // The primary button runs the same Submit as the dialog's own submit action, with its
        // label taken from buttonDesc.
        builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddAttribute(49, CssScope);
        builder.AddContent(50, buttonDesc);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
