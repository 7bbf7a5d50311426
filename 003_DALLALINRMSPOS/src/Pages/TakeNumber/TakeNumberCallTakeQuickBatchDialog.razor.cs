/*
 * Shows a modal where the user enters how many orders to process in one batch, either calling
 * numbers (Type 1) or marking meals as picked up (any other Type). The count is typed into a
 * DallalinInput through an on-screen number keyboard; before each key is sent, the dialog makes
 * sure the input has focus. Submitting closes the dialog with the count as its int result, capped
 * at MaxBatchCount after a confirmation. Closing from the header button returns 0.
 */
using System;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.TakeNumber
{
    public class TakeNumberCallTakeQuickBatchDialog : BaseDialog<int>
    {
        /// <summary>
        /// Added as a valueless attribute to every rendered element so that styles scoped to this
        /// component match its markup.
        /// </summary>
        private const string CssScope = "b-dcxld54oyt";

        /// <summary>
        /// 叫号还是取餐
        /// </summary>
        [Parameter]
        public int Type { get; set; } = 1;

        /// <summary>
        /// 最大的批量数
        /// </summary>
        [Parameter]
        public int MaxBatchCount { get; set; }

        /// <summary>
        /// Raw text from the input, kept as a string and only turned into a number in Sumbit.
        /// </summary>
        private string batchCount;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is null until the first render
        /// completes.
        /// </summary>
        private DallalinInput inputComp;//键盘独立出来

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Runs only once, after the first render, when the input component reference has been
            // captured.
            if (firstRender)
            {
                // Waits 100 ms before selecting the text, then checks for null in case the
                // reference was not captured.
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.SelectAllTextAsync();//默认全选
                }

            }
        }

        /// <summary>
        /// Given to the number keyboard as BeforSendKey, so it runs before each key press is sent
        /// to the input.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                // Asks the page script whether a text field is being edited, and focuses the input
                // only if none is, so keys are not lost.
                var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs"); //先获取当前是否处于编辑状态

                if (!isFoucs)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        /// <summary>
        /// Handles the primary footer button and closes the dialog with the chosen count.
        /// </summary>
        private async Task Sumbit()
        {
            // Converts the typed text with ToInt, passing 0.
            int cnt = batchCount.ToInt(0);
            // A count at or above the maximum asks for confirmation. For example, with
            // MaxBatchCount 10, typing 12 asks first; Yes closes with 10, and any other answer
            // leaves the dialog open. Typing 3 closes with 3 at once.
            if (cnt >= MaxBatchCount)
            {
                var res = await AlertDialog.ShowConfirm($@"当前{(Type == 1 ? "叫号" : "取餐")}单数大于等于全部订单数:{MaxBatchCount}，确认全部{(Type == 1 ? "叫号" : "取餐")}?");
                if (res == DialogResult.Yes)
                {
                    await Close(MaxBatchCount);
                }
            }
            else
            {
                await Close(cnt);
            }
        }

        /// <summary>
        /// Used by the header close button; returns 0, the same result as submitting a typed 0.
        /// </summary>
        public override async Task Close()
        {
            await Close(0);
        }

        /// <summary>
        /// Sequence numbers passed to the builder are fixed for each call site so render diffing
        /// can match elements between renders; they must stay unique and unchanged when markup is
        /// edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Type 1 gives the call-number wording; any other value gives the meal pick-up
            // wording, used in the title, label and button.
            var actionText = Type == 1 ? "叫号" : "取餐";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
            builder.AddAttribute(2, "data-flag", "MemberRechargeUpdateGiftAmoutDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-modal__title");
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, "快速批量" + actionText);
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n        ");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal__close-btn");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(15, CssScope);
            builder.AddMarkupContent(16, "<i class=\"iconfont icon-modal-close\" " + CssScope + "></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n    ");

            // 内容区
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-modal__body");
            builder.AddAttribute(20, CssScope);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "modal-keypad-input");
            builder.AddAttribute(23, CssScope);
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "modal-keypad-input__text");
            builder.AddAttribute(26, CssScope);
            builder.AddContent(27, "批量" + actionText);
            builder.AddMarkupContent(28, "前");
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n            ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "m-keypad-input m-keyboard-modal__keypad-input");
            builder.AddAttribute(32, CssScope);
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "m-keypad-input__content");
            builder.AddAttribute(35, CssScope);
            builder.OpenComponent<DallalinInput>(36);
            builder.AddComponentParameter(37, "Class", "m-keypad-input__dallalin-stepper");
            builder.AddComponentParameter(38, "PlaceHolder", "请输入");
            builder.AddComponentParameter(39, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(40, "InputType", DallalinInput.DallalinInputType.Number);
            builder.AddComponentParameter(41, "ShowClear", true);
            builder.AddComponentParameter(42, "UseInputEvent", true);
            builder.AddComponentParameter(43, "Value", batchCount);
            // Stores each value the input reports, so Sumbit reads the latest text and the next
            // render passes it back as Value.
            builder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
            {
                batchCount = value;
            }));
            // Sets inputComp, which OnAfterRenderAsync and OnBeforSendKey use.
            builder.AddComponentReferenceCapture(45, component => inputComp = (DallalinInput)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, "\r\n            ");
            builder.AddMarkupContent(47, "<div class=\"modal-keypad-input__text\" " + CssScope + ">个订单</div>");
            builder.CloseElement();
            builder.AddMarkupContent(48, "\r\n\r\n        ");
            // The keyboard gets no direct link to the input; OnBeforSendKey only makes sure the
            // input has focus before a key is sent.
            builder.OpenComponent<NumberKeyboardCompForSystem>(49);
            builder.AddComponentParameter(50, "Class", "m-keyboard-modal__keyboard");
            builder.AddComponentParameter(51, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n    ");

            // 底部按钮
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-modal__footer");
            builder.AddAttribute(55, CssScope);
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(58, CssScope);
            builder.OpenElement(59, "button");
            builder.AddAttribute(60, "class", "m-modal__btn m-modal__btn--primary");
            // Wires the button to Sumbit, which may show a confirmation before closing.
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Sumbit)));
            builder.AddAttribute(62, CssScope);
            builder.AddMarkupContent(63, "确定批量");
            builder.AddContent(64, actionText);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
