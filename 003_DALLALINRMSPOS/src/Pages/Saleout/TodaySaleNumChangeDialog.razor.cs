/*
 * Edits a remaining-sale quantity in a modal that has a text input and an on-screen number
 * keyboard. The input starts from the `Num` parameter and selects its text shortly after the first
 * render. Before the keyboard sends a key, `OnBeforSendKey` moves focus back to the input if no
 * text field has it. `Submit` parses the text, rejects values above `MaxNum` with an error alert,
 * and otherwise closes with `IsConfirm` true and the new number. Cancel closes with `IsConfirm`
 * false, while the header's close icon calls `Close()` with no result.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Saleout;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Saleout
{
    public class TodaySaleNumChangeDialog : BaseDialog<UpdateLeftSaleNumResultViewModel>
    {
        /// <summary>
        /// Upper limit for the new quantity. It is shown in the tip text and enforced only in
        /// `Submit`.
        /// </summary>
        [Parameter]
        public decimal MaxNum { get; set; }

        /// <summary>
        /// Starting quantity. `Submit` overwrites it with the parsed input before the limit check,
        /// so it also changes when the value is rejected.
        /// </summary>
        [Parameter]
        public decimal Num { get; set; }

        /// <summary>
        /// Raw text bound to the input. It is converted to a number only when the dialog is
        /// submitted.
        /// </summary>
        string inputNum;

        protected override Task OnInitializedAsync()
        {
            // Seeded once from `Num` here, so later changes to the `Num` parameter do not reset
            // what the user typed.
            inputNum = Num.ToString("g0");
            return base.OnInitializedAsync();
        }

        DallalinInput inputComp;

        /// <summary>
        /// After the first render only, it waits 100 ms and then selects all input text, so typing
        /// replaces the starting value. The null check covers the case where the reference capture
        /// has not been set.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.SelectAllTextAsync();
                }
            }
        }

        /// <summary>
        /// Passed to the keyboard as a plain `Func&lt;Task&gt;`. It asks the page's `isTextFoucs`
        /// script whether a text field has focus and, if not, focuses the input so the key lands
        /// there.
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

        async Task OnCancel()
        {
            await Close(new UpdateLeftSaleNumResultViewModel() { IsConfirm = false });
        }

        /// <summary>
        /// Example with `MaxNum` 10: "12" gives `Num` 12, shows the error and keeps the dialog
        /// open, while "8" closes with `IsConfirm` true and `Num` 8. Only the upper bound is
        /// checked here.
        /// </summary>
        public override Task Submit()
        {
            return Invoke(async () =>
            {
                Num = inputNum.ToDecimal();
                if (Num > MaxNum)
                {
                    await AlertDialog.ShowErrorMessage("不能超过最大上限:" + MaxNum.ToString("g0"));
                    return;
                }
                await Close(new UpdateLeftSaleNumResultViewModel() { IsConfirm = true, Num = Num });
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
            builder.AddAttribute(2, "data-flag", "TodaySaleNumChangeDialog");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.AddMarkupContent(5, "<div class=\"m-modal__title\">余量修改</div>\r\n        ");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-modal__close-btn");
            // Unlike `OnCancel`, this closes without building a result object.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => Close()));
            builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__body");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal-tip m-keyboard-modal__modal-tip");
            builder.AddContent(14, "可设置最大上限：");
            builder.AddContent(15, MaxNum.ToString("g0"));
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-keypad-input m-keyboard-modal__keypad-input");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-keypad-input__content");
            builder.OpenComponent<DallalinInput>(20);
            builder.AddAttribute(21, "Class", "m-keypad-input__dallalin-stepper");
            // `Min` and `Max` are the input's own limits, passed as strings. `Max` 99999999 does
            // not depend on `MaxNum`, so the real cap comes only from `Submit`.
            builder.AddAttribute(22, "Min", "0");
            builder.AddAttribute(23, "Max", "99999999");
            builder.AddAttribute(24, "IsAutoFocus", true);
            builder.AddAttribute(25, "ShowClear", true);
            // Int input with no built-in keyboard. Keys come from the
            // `NumberKeyboardCompForSystem` rendered below it.
            builder.AddAttribute(26, "InputType", DallalinInput.DallalinInputType.Int);
            builder.AddAttribute(27, "KeyBoardType", KeyBoardType.Null);
            builder.AddAttribute(28, "UseInputEvent", true);
            builder.AddAttribute(29, "Value", inputNum);
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => inputNum = value));
            builder.AddComponentReferenceCapture(31, value => inputComp = (DallalinInput)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<NumberKeyboardCompForSystem>(32);
            builder.AddAttribute(33, "Class", "m-keyboard-modal__keyboard");
            builder.AddAttribute(34, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "m-modal__footer");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create(this, OnCancel));
            builder.AddContent(42, "取消");
            builder.CloseElement();
            builder.OpenElement(43, "button");
            builder.AddAttribute(44, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create(this, Submit));
            builder.AddContent(46, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
