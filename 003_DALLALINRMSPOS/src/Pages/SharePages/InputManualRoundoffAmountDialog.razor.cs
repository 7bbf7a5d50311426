/*
 * Shows a modal for entering a custom round-off amount as a decimal, bounded by 0 below and
 * MaxRoundoffAmount above. It closes with the converted amount. The text lives in amount, which
 * the input's ValueChanged callback keeps current. Submit reads amount and is reached from the
 * confirm button or from the keyboard's OnEnter. After the first render the input text is
 * selected, and before each keyboard key the input is refocused if no text field has focus.
 */
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class InputManualRoundoffAmountDialog : BaseDialog<decimal?>
{
    /// <summary>
    /// Added as a valueless attribute on each element and embedded in the raw markup strings. Any
    /// added element needs it so the scoped styles match.
    /// </summary>
    private const string Scope = "b-7da07il6qr";

    /// <summary>
    /// Upper limit. It is passed to the input as Max through ToString and is also shown beside the
    /// input under the maximum label.
    /// </summary>
    [Parameter]
    public decimal MaxRoundoffAmount { get; set; }

    private DallalinInput inputComp;
    /// <summary>
    /// Starts null. Nothing seeds it before the first render; only ValueChanged assigns it.
    /// </summary>
    private string amount;
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs once. After a 100 ms pause, the input's text is selected. The step is skipped if
        // the reference was never captured.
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
    /// No checks run here. The text goes straight through ToDecimal into Close, so this method does
    /// not reject empty or out-of-range text. The bounds reach only the input, as its Min and Max.
    /// </summary>
    public override async Task Submit()
        => await Close(amount.ToDecimal());
    /// <summary>
    /// Given to the keyboard as BeforSendKey. It asks the JavaScript function isTextFoucs whether a
    /// text field has focus and, if not, focuses inputComp, without a null check.
    /// </summary>
    private async Task OnBeforSendKey()
    {

        await Invoke(async () =>
         {
             var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
             if (!isFoucs)
             {
                 await inputComp.FocusAsync();
             }
             return;
         });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", nameof(InputManualRoundoffAmountDialog));
        builder.AddAttribute(3, Scope);
        {
            // header
            builder.AddMarkupContent(4,
                $"<div class=\"m-modal__header\" {Scope}><div class=\"m-modal__title\" {Scope}>自定义抹零</div></div>\r\n    ");

            // body
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__body");
            builder.AddAttribute(7, Scope);
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "m-keypad-input m-keyboard-modal__keypad-input");
                builder.AddAttribute(10, Scope);
                {
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "m-keypad-input__content");
                    builder.AddAttribute(13, Scope);
                    {
                        builder.OpenComponent<DallalinInput>(14);
                        builder.AddComponentParameter(15, "Class", "m-keypad-input__dallalin-stepper");
                        builder.AddComponentParameter(16, "Min", "0");
                        // decimal.ToString follows the current culture. For example, 5.5 becomes
                        // "5.5" where the decimal separator is a dot.
                        builder.AddComponentParameter(17, "Max", MaxRoundoffAmount.ToString());
                        builder.AddComponentParameter(18, "IsAutoFocus", true);
                        builder.AddComponentParameter(19, "ShowClear", true);
                        builder.AddComponentParameter(20, "KeyBoardType", KeyBoardType.Null);
                        // Decimal input type, so fractional amounts can be entered.
                        builder.AddComponentParameter(21, "InputType", DallalinInput.DallalinInputType.Decimal);
                        builder.AddComponentParameter(22, "PlaceHolder", "请输入抹零金额");
                        builder.AddComponentParameter(23, "UseInputEvent", true);
                        builder.AddComponentParameter(24, "Value", amount);
                        // Created with this as receiver, so the dialog re-renders after each
                        // change and Value carries the new text back.
                        builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => amount = value));
                        builder.AddComponentReferenceCapture(26, component => inputComp = (DallalinInput)component);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();

                    builder.AddMarkupContent(27, "\r\n            ");

                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "m-keypad-input__suffix");
                    builder.AddAttribute(30, Scope);
                    {
                        builder.OpenElement(31, "div");
                        builder.AddAttribute(32, "class", "m-keypad-input__remain");
                        builder.AddAttribute(33, Scope);
                        builder.AddMarkupContent(34, $"<label {Scope}>最大可抹零金额</label>\r\n                    ");
                        builder.OpenElement(35, "span");
                        builder.AddAttribute(36, Scope);
                        // Shows the limit with AddContent, so it is rendered as text next to the
                        // label.
                        builder.AddContent(37, MaxRoundoffAmount);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.AddMarkupContent(38, "\r\n        ");

                builder.OpenComponent<NumberKeyboardCompForSystem>(39);
                builder.AddComponentParameter(40, "Class", "m-keyboard-modal__keyboard");
                // Enter on the keyboard runs the same Submit as the confirm button.
                builder.AddComponentParameter(41, "OnEnter", EventCallback.Factory.Create(this, (Func<Task>)Submit));
                builder.AddComponentParameter(42, "BeforSendKey", (Func<Task>)OnBeforSendKey);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(43, "\r\n    ");

            // footer
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "m-modal__footer");
            builder.AddAttribute(46, Scope);
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "m-modal__btns m-modal__btns--avg");
                builder.AddAttribute(49, Scope);
                {
                    builder.OpenElement(50, "button");
                    builder.AddAttribute(51, "class", "m-modal__btn m-modal__btn--default");
                    // Cancel calls the parameterless Close, so no amount is returned.
                    builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
                    builder.AddAttribute(53, Scope);
                    builder.AddMarkupContent(54, "取消");
                    builder.CloseElement();

                    builder.AddMarkupContent(55, "\r\n            ");

                    builder.OpenElement(56, "button");
                    builder.AddAttribute(57, "class", "m-modal__btn m-modal__btn--primary");
                    builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Submit));
                    builder.AddAttribute(59, Scope);
                    builder.AddMarkupContent(60, "确定");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
