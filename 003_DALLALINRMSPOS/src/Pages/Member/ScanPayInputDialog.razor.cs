/*
 * Collects a customer's payment code for a scan-to-pay sale. The code comes either from a barcode
 * scanner or from a numeric input with an on-screen number keyboard. Scans arrive through
 * OnScanReceive and OnScanInput; typed codes come through the input's Enter or the confirm button
 * via OnEnter. Both paths end in Submit, which checks the code, sets IsPay and BarCode on the
 * supplied ParamModel and closes the dialog with that model. The isSubmited flag and a single-slot
 * semaphore stop overlapping submissions, and isDisabledEnter blocks Enter-driven submits while a
 * scan is being handled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

using KeyBoardType = DALLALIN.RMS.POS.WinForms.Controls.KeyBoardType;

namespace DALLALIN.RMS.POS.Pages.Member
{
    public class ScanPayInputDialog : BaseDialog<ConfirmPaymentResponse>
    {
        /// <summary>
        /// 样式作用域
        /// </summary>
        private const string ScopeId = "b-zpxqh1zq81";

        /// <summary>
        /// 支付model
        /// </summary>
        [Parameter]
        public ConfirmPaymentResponse ParamModel { get; set; }

        /// <summary>
        /// 输入框
        /// </summary>
        private DallalinInput inputComp;
        /// <summary>
        /// 条码
        /// </summary>
        private string barCode { get; set; }

        /// <summary>
        /// 锁
        /// </summary>
        private SemaphoreSlim locker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// isSubmited is set on entry to Submit and cleared by Submit's cleanup delegate.
        /// isDisabledEnter is true only while OnScanInput runs.
        /// </summary>
        private bool isSubmited = false;
        private bool isDisabledEnter = false;
        /// <inheritdoc />
        protected override bool HandleScanReceive => true;
        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender) {
            await base.OnAfterRenderAsync(firstRender);
            // Only on the first render, after a 100 ms wait, the captured input is focused. The
            // null check covers a render in which the reference was not captured.
            if (firstRender) {
                await Task.Delay(100);
                if (inputComp != null) {
                    await inputComp.FocusAsync();
                }
            }
        }

        /// <inheritdoc />
        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            // Every scan is routed to OnScanInput, whichever device it came from.
            await OnScanInput(scanValue);
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <returns></returns>
        async Task OnEnter()
        {
            // While a scanned value is being processed, Enter and the confirm button do nothing,
            // so the typed barCode cannot be submitted alongside the scan.
            if (isDisabledEnter)
            {
                return;
            }
            await Submit(barCode);
        }

        /// <summary>
        /// 扫码枪录入
        /// </summary>
        /// <returns></returns>
        async Task OnScanInput(string value)
        {
            try
            {
                isDisabledEnter = true;
                // Scans shorter than 10 characters are ignored silently, scans of 10 to 15
                // characters show an error, and scans of 16 or more are submitted. For example, a
                // 12-character scan shows 无法识别的付款码, while an 18-digit code goes on to Submit.
                if (value.IsNullOrWhiteSpace() || value.Length < 10)
                {
                    return;
                }
                if (value.Length < 16)
                { 
                    await AlertDialog.ShowErrorMessage("无法识别的付款码");
                    return;
                }

                base.StateHasChanged();
                await Task.Delay(10);
                await Submit(value);
            }
            finally { isDisabledEnter = false; }
        }


        async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                // Asks a page script whether a text field has focus. If none does, the code input
                // is focused so that the key sent by NumberKeyboardCompForSystem through
                // BeforSendKey lands in it.
                var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFoucs)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        /// <summary>
        /// 提交
        /// </summary>
        public async Task Submit(string code)
        {
            // The flag is set before any await, so a second call made while one is running returns
            // at once instead of queueing.
            if (isSubmited)
            {
                return;
            }

            isSubmited = true;
            await Invoke(async () =>
            {

                // Only one submission body can run at a time. The last delegate passed to Invoke
                // releases this semaphore and clears isSubmited, so the wait and the release stay
                // paired.
                await locker.WaitAsync();
                await Task.Delay(50);
                // The flag is checked again after the 50 ms wait; if it was cleared meanwhile,
                // nothing is submitted.
                if (!isSubmited)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(code))
                {
                    await AlertDialog.ShowErrorMessage("请输入付款码！");
                    return;
                }

                // The length check uses the trimmed code, but the code is stored untrimmed below.
                // For example, " 123456789012345 " passes with 15 characters after trimming and is
                // saved with its spaces.
                if (code.Trim().Length < 15)
                {
                    await AlertDialog.ShowErrorMessage("付款码错误！");
                    return;
                }
                // Close receives the same ParamModel instance the caller supplied, now with IsPay
                // true and BarCode set.
                ParamModel.IsPay = true;
                ((BasePaymentParamModel)ParamModel).BarCode = code; 
                await Close(ParamModel); 
            }, null, () =>
            {

                isSubmited = false;
                // Without this release, every later Submit would wait on the semaphore forever.
                locker.Release();
                return Task.CompletedTask;
            }
            );
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
            builder.AddAttribute(2, "data-flag", "ScanPayInputDialog");
            builder.AddAttribute(3, ScopeId);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, ScopeId);
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {ScopeId}>输入顾客付款码</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(11, ScopeId);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            // 输入区域
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body");
            builder.AddAttribute(16, ScopeId);
            builder.AddMarkupContent(17, $"<div class=\"m-modal-tip m-keyboard-modal__modal-tip\" {ScopeId}>顾客点击付款页中的条形码，即可获得对应的数字付款码</div>\r\n        ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-keypad-input m-keyboard-modal__keypad-input");
            builder.AddAttribute(20, ScopeId);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-keypad-input__content");
            builder.AddAttribute(23, ScopeId);
            builder.OpenComponent<DallalinInput>(24);
            builder.AddComponentParameter(25, "Class", "m-keypad-input__dallalin-stepper");
            builder.AddComponentParameter(26, "PlaceHolder", "请输入付款码，常见为18位数字");
            builder.AddComponentParameter(27, "IsAutoFocus", true);
            // Enter in the input calls OnEnter, which submits the current barCode. Value and
            // ValueChanged keep barCode in step with the field.
            builder.AddComponentParameter(28, "OnEnterAsync", EventCallback.Factory.Create(this, OnEnter));
            builder.AddComponentParameter(29, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(30, "InputType", DallalinInput.DallalinInputType.Number);
            builder.AddComponentParameter(31, "ShowClear", true);
            builder.AddComponentParameter(32, "UseInputEvent", true);
            builder.AddComponentParameter(33, "Value", barCode);
            builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => { barCode = newValue; }));
            // Keeps the input instance so it can be focused after the first render and before each
            // on-screen key press.
            builder.AddComponentReferenceCapture(35, component => { inputComp = (DallalinInput)component; });
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n        ");
            builder.OpenComponent<NumberKeyboardCompForSystem>(37);
            builder.AddComponentParameter(38, "Class", "m-keyboard-modal__keyboard");
            builder.AddComponentParameter(39, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n    ");

            // 底部按钮
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-modal__footer");
            builder.AddAttribute(43, ScopeId);
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(46, ScopeId);
            builder.OpenElement(47, "button");
            builder.AddAttribute(48, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnEnter)));
            builder.AddAttribute(50, ScopeId);
            builder.AddMarkupContent(51, "确定收款￥");
            // ParamModel must already be set when the dialog renders. Its PayAmount is shown on
            // this button, and Submit writes into the same object.
            builder.AddContent(52, ParamModel.PayAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
