/*
 * Shows a modal for taking a bank-card payment against a settlement, and leaves recording it to
 * the caller. On open, the amount input is prefilled with the settlement's remaining obligation,
 * which is also the input's maximum. Each edit goes through ValueChanged into payAmount and
 * recomputes the shortfall shown beside the input. Before each key press, the on-screen keyboard
 * moves focus back to the input. Submit rejects a non-positive amount, then passes the amount and
 * the current staff to the parent's OnSubmit callback.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// Settle must be set by the opener before initialization, because OnInitializedAsync reads it
    /// without a null check.
    /// </summary>
    public class BankPayDialog : DALLALIN.RMS.POS.Components.Cores.BaseDialog<DialogResult>
    {
        /// <summary>
        /// 结算数据
        /// </summary>
        [Parameter]
        public ConsumptionLogic Settle { get; set; }

        /// <summary>
        /// 当前支付方式
        /// </summary>
        [Parameter]
        public BiPaymentPatternInfo CurrentPay { get; set; }

        /// <summary>
        /// 提交收款
        /// </summary>
        [Parameter]
        public Func<BankPayEventArgs, Task> OnSubmit { get; set; }

        /// <summary>
        /// Holds the input's raw text rather than a number, so every reader converts it with
        /// ToDecimal.
        /// </summary>
        private string payAmount = "";
        /// <summary>
        /// Stays 0 until the first edit, so the shortfall line is hidden on open even though the
        /// input is prefilled.
        /// </summary>
        private decimal totalObligationAmount = 0; // 订单剩余应付金额
        private decimal maxPayAmount = 0;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is null until the first render
        /// completes.
        /// </summary>
        private DALLALIN.RMS.POS.Components.DallalinInput inputComp;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The full remaining amount is prefilled so that paying everything needs no typing.
            payAmount = Settle.TotalObligationAmount.ToStr();

            maxPayAmount = Settle.TotalObligationAmount;//最大支付金额
        }
        
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // 等待 DOM 完全渲染完成
                await Task.Delay(100);
                
                // 选中输入框中的所有文字
                if (inputComp != null)
                {
                    // With the prefilled text selected, the first typed digit replaces it instead
                    // of being appended.
                    await inputComp.SelectAllTextAsync();
                }
            }
        }

        // 输入框数值变化后触发事件
        private Task PayAmountChanged()
        {
            // Example: obligation 100 and input "30" give a shortfall of 70, which is displayed;
            // input "100" gives 0, which hides the line.
            if (payAmount.ToDecimal() >= 0)
            {
                //订单应付金额
                totalObligationAmount = Settle.TotalObligationAmount - payAmount.ToDecimal();
            }
            return Task.CompletedTask;
        }


        /// <summary>
        /// 键盘输出事件 -- 输入框未获得焦点时聚焦输入框
        /// </summary>
        /// <returns></returns>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
           {
              //判断输入框是否已获得焦点
              bool isTextFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
              // The keyboard sends keys only to the focused element, so focusing here makes a
              // press land in the amount input.
              if (!isTextFoucs)
              {
                  await inputComp.FocusAsync();
              }

           });
        }

        public override Task Submit()
        {
            return Invoke(async () =>
           {
                //输入检查
                if (payAmount == null || payAmount.ToDecimal() <= 0)
                {
                    throw new MessageException("请输入正确的支付金额！");
                }

                // OnSubmit must be supplied by the parent. The handler gets this dialog as Sender
                // together with the parsed amount and the logged-in staff.
                await OnSubmit.Invoke(new BankPayEventArgs()
                {
                    Sender = this,
                    PayAmount = payAmount.ToDecimal(),
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName
                });

            });
        }

        /// <summary>
        /// The sequence numbers are fixed per source position so the diff stays stable; keep them
        /// unique and constant when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
            builder.AddAttribute(2, "data-flag", "BankPayDialog");

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\">银行卡记账收款</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "m-keypad-input m-keyboard-modal__keypad-input");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "m-keypad-input__content");
            builder.OpenComponent<DallalinInput>(23);
            builder.AddComponentParameter(24, "Class", "m-keypad-input__dallalin-stepper");
            builder.AddComponentParameter(25, "Min", "0");
            builder.AddComponentParameter(26, "KeyBoardType", KeyBoardType.Null);
            // The cap is the obligation captured at initialization, not a value recomputed on each
            // render.
            builder.AddComponentParameter(27, "Max", maxPayAmount.ToString());
            builder.AddComponentParameter(28, "IsAutoFocus", true);
            builder.AddComponentParameter(29, "ShowClear", true);
            builder.AddComponentParameter(30, "InputType", DallalinInput.DallalinInputType.Decimal);
            builder.AddComponentParameter(31, "UseInputEvent", true);
            builder.AddComponentParameter(32, "Value", payAmount);
            // Because UseInputEvent is true, this runs on every keystroke. It updates payAmount
            // and the shortfall before the re-render, so the remainder and the button label follow
            // the typing.
            builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
            {
                payAmount = value;
                await PayAmountChanged();
            }));
            builder.AddComponentReferenceCapture(34, value => inputComp = (DallalinInput)value);
            builder.CloseComponent();
            builder.CloseElement();

            // 剩余应付金额
            if (payAmount.ToDecimal() > 0 && totalObligationAmount > 0)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "m-keypad-input__suffix");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "m-keypad-input__remain");
                builder.AddMarkupContent(41, "<label>还差</label>");
                builder.OpenElement(42, "span");
                builder.AddContent(44, totalObligationAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<NumberKeyboardCompForSystem>(46);
            builder.AddComponentParameter(47, "Class", "m-keyboard-modal__keyboard");
            // The keyboard awaits this before sending each key, which restores focus if the user
            // tapped elsewhere.
            builder.AddComponentParameter(48, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();

            // 按钮
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-modal__footer");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(60, "取消");
            builder.CloseElement();
            builder.OpenElement(62, "button");
            builder.AddAttribute(63, "class", "m-modal__btn m-modal__btn--primary");
            // Runs the same validation as Submit; the label shows the raw input text, not a
            // formatted decimal.
            builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddMarkupContent(66, "收款￥");
            builder.AddContent(67, payAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }


    }

    /// <summary>
    /// 银行卡记账支付事件
    /// </summary>
    public class BankPayEventArgs : BasePayEventArgs
    {
        //实际支付金额
        public decimal PayAmount { get; set; }
        // 发送者
        public BankPayDialog Sender { get; set; }
    }


}
