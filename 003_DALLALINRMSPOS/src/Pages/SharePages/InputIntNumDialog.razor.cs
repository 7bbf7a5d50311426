/*
 * Shows a modal that collects a whole number through a text input and an on-screen number
 * keyboard. It closes with that int once the number passes validation. Parameters seed the title,
 * the placeholder, the range and the starting text. inputValue holds the live text: the input's
 * ValueChanged callback updates it, and both Submit and the confirm button's disabled test read
 * it. Cancel and the header close button call Close with no result, while Submit calls Close with
 * the parsed number.
 */
using DALLALIN.RMS.Common.Extends;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class InputIntNumDialog : BaseDialog<int>
{
    /// <summary>
    /// Added as a valueless attribute on every element and inside each raw markup string so that
    /// styles scoped to it match. Any new element needs it too.
    /// </summary>
    private const string Scope = "b-v6mqmwu35b";

    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public string InputLabel { get; set; }
    /// <summary>
    /// The bounds are strings. They go unchanged to the input's Max and Min and are parsed with
    /// ToInt in Submit. A blank value turns off the check on that side.
    /// </summary>
    [Parameter]
    public string MaxValue { get; set; } = "999999";
    [Parameter]
    public string MinValue { get; set; } = "0";
    [Parameter]
    public int? DefauleValue { get; set; }

    /// <summary>
    /// Captured by AddComponentReferenceCapture during rendering, so it stays unset until the first
    /// render finishes. Both the after-render hook and the key hook use it.
    /// </summary>
    private DallalinInput inputComp;
    string inputValue;
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs once. After a 100 ms pause, the starting text is selected. The step is skipped if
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
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        inputValue = DefauleValue.ToStr();
    }
    /// <summary>
    /// Given to the number keyboard as BeforSendKey. It asks the JavaScript function isTextFoucs
    /// whether a text field has focus and, if not, focuses inputComp. It runs inside Invoke and
    /// does not check inputComp for null.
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
    public override Task Submit() => Invoke(async () =>
    {
        // Empty or whitespace text shows the "cannot be empty" error and returns without closing,
        // so the user can try again.
        if (inputValue.IsNullOrWhiteSpace())
        {
            await AlertDialog.ShowErrorMessage("输入内容不能为空");
            return;
        }
        // Example with the default bounds "0" and "999999": "1000000" parses to 1000000, passes
        // the minimum test, fails the maximum test and shows the error containing 999999. "42"
        // passes both tests and reaches Close(42).
        int intInputValue = inputValue.ToInt();
        if (!MinValue.IsNullOrWhiteSpace()
        && intInputValue < MinValue.ToInt())
        {
            await AlertDialog.ShowErrorMessage($"不能小于{MinValue}");
            return;
        }

        if (!MaxValue.IsNullOrWhiteSpace()
            && intInputValue > MaxValue.ToInt())
        {
            await AlertDialog.ShowErrorMessage($"不能大于{MaxValue}");
            return;
        }

        await Close(intInputValue);
    });

    /// <summary>
    /// Sequence numbers are fixed literals that let the renderer match frames between renders. Keep
    /// each one unique and unchanged when editing this tree.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", nameof(InputIntNumDialog));
        builder.AddAttribute(3, Scope);
        {
            // header
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, Scope);
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "m-modal__title");
                builder.AddAttribute(9, Scope);
                builder.AddContent(10, Title);
                builder.CloseElement();

                builder.AddMarkupContent(11, "\r\n        ");

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "m-modal__close-btn");
                // The header close button and the cancel button both call the parameterless Close,
                // so no int is returned.
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
                builder.AddAttribute(15, Scope);
                builder.AddMarkupContent(16, $"<i class=\"iconfont icon-modal-close\" {Scope}></i>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(17, "\r\n    ");

            // body
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-modal__body");
            builder.AddAttribute(20, Scope);
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "m-keypad-input m-keyboard-modal__keypad-input");
                builder.AddAttribute(23, Scope);
                {
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "m-keypad-input__content");
                    builder.AddAttribute(26, Scope);
                    {
                        builder.OpenComponent<DallalinInput>(27);
                        builder.AddComponentParameter(28, "Class", "m-keypad-input__dallalin-input");
                        builder.AddComponentParameter(29, "PlaceHolder", InputLabel);
                        builder.AddComponentParameter(30, "IsAutoFocus", true);
                        builder.AddComponentParameter(31, "Max", MaxValue);
                        builder.AddComponentParameter(32, "Min", MinValue);
                        builder.AddComponentParameter(33, "KeyBoardType", KeyBoardType.Null);
                        builder.AddComponentParameter(34, "UseInputEvent", true);
                        // Value and ValueChanged bind inputValue both ways. The callback is
                        // created with this as receiver, so the dialog re-renders after each
                        // change and the confirm button's disabled state is recomputed.
                        builder.AddComponentParameter(35, "Value", inputValue);
                        builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => inputValue = value));
                        builder.AddComponentReferenceCapture(37, component => inputComp = (DallalinInput)component);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.AddMarkupContent(38, "\r\n        ");

                builder.OpenComponent<NumberKeyboardCompForSystem>(39);
                builder.AddComponentParameter(40, "Class", "m-keyboard-modal__keyboard");
                // The keyboard gets no OnEnter here, so submitting happens only through the
                // confirm button.
                builder.AddComponentParameter(41, "BeforSendKey", (Func<Task>)OnBeforSendKey);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(42, "\r\n    ");

            // footer
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-modal__footer");
            builder.AddAttribute(45, Scope);
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "m-modal__btns m-modal__btns--avg");
                builder.AddAttribute(48, Scope);
                {
                    builder.OpenElement(49, "button");
                    builder.AddAttribute(50, "class", "m-modal__btn m-modal__btn--default");
                    builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
                    builder.AddAttribute(52, Scope);
                    builder.AddMarkupContent(53, "取消");
                    builder.CloseElement();

                    builder.AddMarkupContent(54, "\r\n            ");

                    builder.OpenComponent<BootstrapBlazor.Components.Button>(55);
                    builder.AddComponentParameter(56, "class", "m-modal__btn m-modal__btn--primary");
                    builder.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Submit));
                    // Confirm is disabled while the text is null or parses to zero or less, for
                    // example "0" or "-3".
                    builder.AddComponentParameter(58, "IsDisabled", inputValue == null || inputValue.ToInt() <= 0);
                    builder.AddComponentParameter(59, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(60, "确定")));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
