/*
 * Asks how much of an order's deposit to refund at checkout. The amount starts at the full
 * TotalPrepareAmount and is edited in a decimal input driven by an on-screen number keypad. After
 * the first render the input's text is selected, and before each keypad key the input is refocused
 * if no text field has focus, so the keys land in the amount. The dialog closes with a
 * PrepareAmountRefundDialogResult that is either no refund (amount 0, IsMustRefund false) or the
 * entered positive amount with IsMustRefund true. A zero or negative entry shows an error and
 * keeps the dialog open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class PrepareAmountRefundDialog : BaseDialog<PrepareAmountRefundDialogResult>
{
    private const string CssScope = "b-gapok2wjog";

    [Parameter] public decimal TotalPrepareAmount { get; set; }

    /// <summary>
    /// Held as text because the input binds strings. It is parsed only in Submit.
    /// </summary>
    private string refundAmount;
    /// <summary>
    /// Set by the reference capture during rendering, so it is null until the first render
    /// completes.
    /// </summary>
    private DallalinInput inputComp;
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        refundAmount = TotalPrepareAmount.ToString();
    }

    /// <summary>
    /// Passed to the keypad as BeforSendKey. The result of the isTextFoucs JS call decides whether
    /// the input must take focus first.
    /// </summary>
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            var isTextFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isTextFoucs)
            {
                await inputComp.FocusAsync();
            }
        });

    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Waits 100 ms and then selects the whole prefilled amount, so the first typed digit
            // replaces it instead of adding to it.
            await Task.Delay(100);

            if (inputComp != null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    /// <summary>
    /// The no-refund button closes at once with amount 0, skipping the validation in Submit.
    /// </summary>
    private async Task OnNoRefund()
    {
        await Close(new PrepareAmountRefundDialogResult
        {
            RefundAmount = 0,
            IsMustRefund = false,
        });
    }


    public override Task Submit()
    {
        return Invoke(async () =>
        {
            // For example, the text 50 parses to 50 and closes with RefundAmount 50. An entry of 0
            // or a negative value shows the error and leaves the dialog open.
            var amount = refundAmount.ToDecimal();
            if (amount <= 0)
            {
                await AlertDialog.ShowErrorMessage("请输入退押金金额");
                return;
            }

            await Close(new PrepareAmountRefundDialogResult
            {
                RefundAmount = amount,
                IsMustRefund = true,
            });
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", "PrepareAmountRefundDialog");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>退押金确认</div>");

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
        builder.AddAttribute(17, "class", "m-modal-tip m-keyboard-modal__modal-tip");
        builder.AddAttribute(18, CssScope);
        builder.AddMarkupContent(19, "订单有押金￥");
        builder.AddContent(20, TotalPrepareAmount);
        builder.AddMarkupContent(21, "元，请确认退押金金额");
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "m-keypad-input m-keyboard-modal__keypad-input");
        builder.AddAttribute(24, CssScope);

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "m-keypad-input__content");
        builder.AddAttribute(27, CssScope);

        builder.OpenComponent<DallalinInput>(28);
        builder.AddComponentParameter(29, "Class", "m-keypad-input__dallalin-stepper");
        builder.AddComponentParameter(30, "InputType", DallalinInput.DallalinInputType.Decimal);
        builder.AddComponentParameter(31, "ShowButton", false);
        // Max and Min bound the input to between 0 and the full deposit. They are passed as
        // strings because the input works on text.
        builder.AddComponentParameter(32, "Max", TotalPrepareAmount.ToString());
        builder.AddComponentParameter(33, "Min", "0");
        builder.AddComponentParameter(34, "Step", "1");
        builder.AddComponentParameter(35, "UseInputEvent", true);
        builder.AddComponentParameter(36, "KeyBoardType", KeyBoardType.Null);
        builder.AddComponentParameter(37, "Value", refundAmount);
        // Keeps refundAmount in step with the input, since Submit reads this field rather than the
        // component.
        builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => refundAmount = value));
        builder.AddComponentReferenceCapture(39, value => inputComp = (DallalinInput)value);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<NumberKeyboardCompForSystem>(40);
        builder.AddComponentParameter(41, "Class", "m-keyboard-modal__keyboard");
        // Runs OnBeforSendKey before each key so that keypad input reaches the amount field.
        builder.AddComponentParameter(42, "BeforSendKey", new Func<Task>(OnBeforSendKey));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "m-modal__footer");
        builder.AddAttribute(45, CssScope);

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(48, CssScope);

        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "class", "m-modal__btn m-modal__btn--primary-outlined");
        builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnNoRefund)));
        builder.AddAttribute(52, CssScope);
        builder.AddMarkupContent(53, "不退押金结账");
        builder.CloseElement();

        builder.OpenElement(54, "button");
        builder.AddAttribute(55, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddAttribute(57, CssScope);
        builder.AddMarkupContent(58, "确认退押金");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}

/// <summary>
/// IsMustRefund false comes with RefundAmount 0 from the no-refund button. True carries the
/// positive amount confirmed in Submit.
/// </summary>
public class PrepareAmountRefundDialogResult
{
    public bool IsMustRefund { get; set; }

    public decimal RefundAmount { get; set; }
}
