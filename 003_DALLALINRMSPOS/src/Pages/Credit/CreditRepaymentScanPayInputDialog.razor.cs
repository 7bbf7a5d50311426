/*
 * Collects a customer's payment code for a credit repayment, either typed into a numeric input
 * with the on-screen keypad or received from a scanner, and hands it to a progress dialog. Scanned
 * values and Enter presses both end in Submit, which checks the code, writes it into ParamModel
 * and opens CreditRepaymentPayInProgressDialog. This dialog then closes with that dialog's
 * CreditRepaymentResponseModel result. The isSubmited flag and a one-slot semaphore stop a second
 * submission from starting while one is running. The isDisabledEnter flag keeps Enter from
 * submitting the typed value while a scan is being handled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using static DALLALIN.RMS.POS.Components.DallalinInput;
using Size = BootstrapBlazor.Components.Size;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    public class CreditRepaymentScanPayInputDialog : BaseDialog<CreditRepaymentResponseModel>
    {
        /// <summary>
        /// The same value is written literally inside the markup strings below, so changing it here
        /// also means changing those strings.
        /// </summary>
        private const string ScopeAttribute = "b-q22h2n97lb";

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it is only usable after the first
        /// render.
        /// </summary>
        private DallalinInput inputComp = null!;
        [Parameter] public CreditRepaymentPayParamModel ParamModel { get;set; } = null!;
        [Parameter] public decimal PayAmount { get; set; }

        /// <summary>
        /// Two-way bound to the input through Value and ValueChanged, so it holds whatever the user
        /// has typed so far.
        /// </summary>
        private string barCode = null!;
        /// <summary>
        /// Set before the lock is taken and cleared in the finally action, so a call that arrives
        /// mid-submit returns at once.
        /// </summary>
        private bool isSubmited = false;

        /// <summary>
        /// Returns true to the base dialog; OnScanReceive below is the override that receives the
        /// scanned values.
        /// </summary>
        protected override bool HandleScanReceive => true;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await Task.Delay(100);//聚焦必须放延迟，否则无效
                // The reference capture may not have run yet, so focusing is skipped rather than
                // risking a null call.
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }

            }
        }



        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                // Asks the page script whether a text field has focus; if not, the input is
                // focused so the keypad's key lands in it.
                var textFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!textFoucs)
                {
                    await inputComp.FocusAsync();
                }
            });

        }

        #region 扫码器
        private async Task OnEnter()
        {
            // True while a scan is being processed, so an Enter raised alongside the scan does not
            // submit the half-filled typed value as well.
            if (isDisabledEnter)
            {
                return;
            }
            await Submit(barCode);
        }

        bool isDisabledEnter = false;
        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            // Scanner events can come from outside the render context, so the work is marshalled
            // onto the component's dispatcher.
            await InvokeAsync(async () =>
            {
                await OnScanInput(scanValue);
            });

        }

        private async Task OnScanInput(string value)
        {
            try
            {
                isDisabledEnter = true;
                // Inputs shorter than 10 characters are dropped silently; for example an
                // 8-character read does nothing, while a 12-character one reaches the error below.
                if (value.IsNullOrWhiteSpace() || value.Length < 10)
                {
                    return;
                }
                // Only values of 16 or more characters are submitted, e.g. an 18-digit code, which
                // also passes Submit's 15-character check.
                if (value.Length < 16)
                {
                    await AlertDialog.ShowErrorMessage("无法识别的付款码");
                    return;
                }

                // Re-renders and yields briefly before submitting.
                StateHasChanged();
                await Task.Delay(10);

                await Submit(value);
            }
            finally
            {
                isDisabledEnter = false;
            }

        }
        #endregion

        /// <summary>
        /// Allows one holder at a time, so overlapping submissions run one after another.
        /// </summary>
        SemaphoreSlim locker = new SemaphoreSlim(1, 1);
        public async Task Submit(string code)
        {
            // Guards before the lock is awaited, so a second click or scan during a submit is
            // ignored rather than queued.
            if (isSubmited)
            {
                return;
            }
            isSubmited = true;
            await Invoke(async () =>
            {
                await locker.WaitAsync();

                //这里延迟50毫秒是为了等待扫的码已经是最终查询的码，没有偏差值了
                await Task.Delay(50);
                // Checked again after the wait, since the flag may have been cleared while this
                // call was queued.
                if (!isSubmited)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(code))
                {
                    await AlertDialog.ShowErrorMessage("请输入付款码！");
                    return;
                }
                // Trims only for this length check; for example " 12345678901234 " trims to 14
                // characters and is rejected.
                if (code.Trim().Length < 15)
                {
                    await AlertDialog.ShowErrorMessage("付款码错误！");
                    return;
                }

                // Stores the code as passed, untrimmed.
                ParamModel.BarCode = code;

                var option = new DialogCompOption()
                {
                    Title = string.Empty,
                    Size =Size.Large,
                    ComponentParamters = new Dictionary<string, object?>()
                {
                    ["ParamModel"] = ParamModel,
                },
                };

                // Waits for the progress dialog to finish, then closes this dialog with whatever
                // it returned, which may be null.
                var responseSaleModel = await AlertDialog.ShowDialog<CreditRepaymentPayInProgressDialog, CreditRepaymentResponseModel>(option);
                await Close(responseSaleModel);
            }, finallyAction: () =>
            {
                // Runs after the body, including the early returns above, so the flag is reset and
                // the semaphore released for the next attempt.
                isSubmited = false;
                locker.Release();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Builds the header with a close button, the body with tip, payment-code input and number
        /// keyboard, and a footer button showing PayAmount.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
            builder.AddAttribute(2, "data-flag", "CreditRepaymentScanPayInputDialog");
            builder.AddAttribute(3, ScopeAttribute);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, ScopeAttribute);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-q22h2n97lb>输入顾客付款码</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(11, ScopeAttribute);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-q22h2n97lb></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body");
            builder.AddAttribute(16, ScopeAttribute);
            builder.AddMarkupContent(17, "<div class=\"m-modal-tip m-keyboard-modal__modal-tip\" b-q22h2n97lb>顾客点击付款页中的条形码，即可获得对应的数字付款码</div>\r\n        ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-keypad-input m-keyboard-modal__keypad-input");
            builder.AddAttribute(20, ScopeAttribute);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-keypad-input__content");
            builder.AddAttribute(23, ScopeAttribute);

            builder.OpenComponent<DallalinInput>(24);
            builder.AddComponentParameter(25, "Class", "m-keypad-input__dallalin-stepper");
            builder.AddComponentParameter(26, "PlaceHolder", "请输入付款码，常见为18位数字");
            builder.AddComponentParameter(27, "IsAutoFocus", true);
            builder.AddComponentParameter(28, "OnEnterAsync", EventCallback.Factory.Create(this, new Func<Task>(OnEnter)));
            builder.AddComponentParameter(29, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(30, "InputType", DallalinInputType.Number);
            builder.AddComponentParameter(31, "ShowClear", true);
            builder.AddComponentParameter(32, "UseInputEvent", true);
            // Value and ValueChanged together keep barCode in step with the input on each change.
            builder.AddComponentParameter(33, "Value", barCode);
            builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => barCode = value));
            // Fills inputComp so the focus calls in OnAfterRenderAsync and OnBeforSendKey can
            // reach the input.
            builder.AddComponentReferenceCapture(35, component => inputComp = (DallalinInput)component);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n        ");

            builder.OpenComponent<NumberKeyboardCompForSystem>(37);
            builder.AddComponentParameter(38, "Class", "m-keyboard-modal__keyboard");
            // Runs before each keypad key is sent, so focus is put back on the input first.
            builder.AddComponentParameter(39, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n    ");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-modal__footer");
            builder.AddAttribute(43, ScopeAttribute);
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(46, ScopeAttribute);
            builder.OpenElement(47, "button");
            builder.AddAttribute(48, "class", "m-modal__btn m-modal__btn--primary");
            // Reads barCode at click time, so the button submits the current typed value through
            // the same checks as Enter.
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => Submit(barCode))));
            builder.AddAttribute(50, ScopeAttribute);
            builder.AddMarkupContent(51, "\r\n                确定收款￥");
            builder.AddContent(52, PayAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }


    }
}
