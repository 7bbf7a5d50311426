/*
 * A Blazor dialog that takes a payment amount for one payment pattern and hands it to the caller
 * through OnSubmit. When it opens, the amount is set to the settlement's outstanding total, which
 * is also the input's maximum. Every edit to the input stores the new string and recomputes the
 * remaining balance, and the footer button's label shows that string. A number keyboard component
 * first calls back to make sure the input has focus, through a JavaScript check. Submit rejects a
 * missing or non-positive amount, then passes the amount and the current staff member from
 * LocalData to OnSubmit.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.WinForms.Controls;

using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// 自定义支付弹窗
    /// </summary>
    public class CustomPayDialog : POS.Components.Cores.BaseDialog<DialogResult>
    {
        const string CssScope = "b-k9xtjkpnvr";

        /// <summary>
        /// Despite its name, this holds the remaining balance after the typed amount. It stays 0
        /// until the first edit, so the remaining-amount hint is hidden when the dialog first
        /// shows.
        /// </summary>
        decimal totalObligationAmount;
        /// <summary>
        /// The raw text of the input. It is kept as a string so it can be bound to the input's
        /// Value and shown unchanged on the submit button.
        /// </summary>
        string payAmount;
        decimal maxPayAmount;
        /// <summary>
        /// Set by the reference capture during rendering. It stays null until the first render,
        /// which is why it is checked before use.
        /// </summary>
        POS.Components.DallalinInput inputComp;

        [Parameter]
        public ConsumptionLogic Settle { get; set; }

        [Parameter]
        public Models.Entitys.BiPaymentPatternInfo CurrentPay { get; set; }

        [Parameter]
        public Func<CustomPayEventArgs, Task> OnSubmit { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The amount starts at the full outstanding total. Submitting straight away would pay
            // everything.
            this.payAmount = Settle.TotalObligationAmount.ToStr();
            // This becomes the input's Max parameter, so the input caps entry at the outstanding
            // total. Submit itself only checks the lower bound.
            this.maxPayAmount = Settle.TotalObligationAmount;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // Waits 100 ms after the first render before selecting all the text, so that
                // typing replaces the prefilled amount.
                await Task.Delay(100);

                if (inputComp != null)
                    await inputComp.SelectAllTextAsync();
            }
        }

        private Task PayAmountChanged()
        {
            // A negative amount leaves the previous remaining value in place. For example, with a
            // total of 100, typing 30 gives 70 and typing 100 gives 0.
            if (payAmount.ToDecimal(0) >= 0)
                totalObligationAmount = Settle.TotalObligationAmount - payAmount.ToDecimal(0);

            return Task.CompletedTask;
        }

        private async Task OnBeforSendKey()
        {
            //先要判断当前焦点是在哪个输入框！
            await Invoke(async () =>
            {
                // Asks the page, through the JavaScript function isTextFoucs, whether a text field
                // has focus. Only if none has is focus moved to the amount input, so keyboard
                // presses land there.
                bool isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFoucs)
                    await this.inputComp.FocusAsync();
            }, null, null);
        }

        public override Task Submit()
        {
            return Invoke(async () =>
            {
                // Both the null check and the non-positive check raise a MessageException carrying
                // the prompt text. In either case OnSubmit is not reached.
                if (payAmount == null || payAmount.ToDecimal(0) <= 0)
                    throw new MessageException("请输入正确的支付金额！");

                await this.OnSubmit(new CustomPayEventArgs()
                {
                    Sender = this,
                    PayAmount = this.payAmount.ToDecimal(0),
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName
                });
            }, null, null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
            builder.AddAttribute(2, "data-flag", "CustomPayDialog");
            // An attribute with no value that carries the scope identifier. Scoped CSS selectors
            // match on it, so every element and markup fragment below repeats it.
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-modal__title");
            builder.AddAttribute(9, CssScope);
            // The title reads as the payment pattern name followed by the fixed text. A null
            // CurrentPay leaves just the fixed text.
            builder.AddContent(10, CurrentPay?.PaymentPatternName);
            builder.AddMarkupContent(11, "记账收款\r\n        ");
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n        ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__close-btn");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(16, CssScope);
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-modal-close\" " + CssScope + "></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n    ");

            // 内容
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-modal__body");
            builder.AddAttribute(21, CssScope);
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-keypad-input m-keyboard-modal__keypad-input");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-keypad-input__content");
            builder.AddAttribute(27, CssScope);
            builder.OpenComponent<POS.Components.DallalinInput>(28);
            builder.AddComponentParameter(29, "Class", "m-keypad-input__dallalin-stepper");
            builder.AddComponentParameter(30, "Min", "0");
            // Formatted with decimal.ToString(), which follows the current culture.
            builder.AddComponentParameter(31, "Max", maxPayAmount.ToString());
            builder.AddComponentParameter(32, "IsAutoFocus", true);
            builder.AddComponentParameter(33, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(34, "ShowClear", true);
            builder.AddComponentParameter(35, "InputType", POS.Components.DallalinInput.DallalinInputType.Decimal);
            builder.AddComponentParameter(36, "UseInputEvent", true);
            builder.AddComponentParameter(37, "Value", payAmount);
            // Updates the field and then recomputes the remaining value. The re-render after the
            // callback then refreshes the hint and the button label.
            builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
            {
                payAmount = value;
                await PayAmountChanged();
            }));
            builder.AddComponentReferenceCapture(39, value => inputComp = (POS.Components.DallalinInput)value);
            builder.CloseComponent();
            builder.CloseElement();

            // The hint appears only for a partial payment. With a total of 100, typing 30 shows
            // 70, while typing 100 (remaining 0) or an amount above the total (negative remaining)
            // hides it.
            if (payAmount.ToDecimal(0) > 0 && totalObligationAmount > 0)
            {
                // Sequence numbers inside this conditional block are fixed constants, so Blazor's
                // diff can match the block across renders whether or not it is present.
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "m-keypad-input__suffix");
                builder.AddAttribute(42, CssScope);
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "m-keypad-input__remain");
                builder.AddAttribute(45, CssScope);
                builder.AddMarkupContent(46, "<label " + CssScope + ">还差</label>\r\n                        ");
                builder.OpenElement(47, "span");
                builder.AddAttribute(48, CssScope);
                builder.AddContent(49, totalObligationAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(50, "\r\n        ");
            builder.OpenComponent<POS.Components.NumberKeyboardCompForSystem>(51);
            builder.AddComponentParameter(52, "Class", "m-keyboard-modal__keyboard");
            // The keyboard runs OnBeforSendKey before sending a key, which keeps keystrokes going
            // to the amount input.
            builder.AddComponentParameter(53, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(54, "\r\n    ");

            // 底部按钮
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "m-modal__footer");
            builder.AddAttribute(57, CssScope);
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(60, CssScope);
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(64, CssScope);
            builder.AddMarkupContent(65, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(66, "\r\n            ");
            builder.OpenElement(67, "button");
            builder.AddAttribute(68, "class", "m-modal__btn m-modal__btn--primary");
            // Clicking the button runs the same Submit path, including the amount check.
            builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            builder.AddAttribute(70, CssScope);
            builder.AddMarkupContent(71, "\r\n                收款￥");
            builder.AddContent(72, payAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// 自定义支付参数
    /// </summary>
    public class CustomPayEventArgs : BasePayEventArgs
    {
        /// <summary>
        /// The parsed amount that was validated as greater than zero in Submit.
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// The dialog instance that raised the event, so the handler can act on it.
        /// </summary>
        public CustomPayDialog Sender { get; set; }
    }
}
