/*
 * Shows a modal where an invoice for an order is confirmed: the user edits an amount and picks
 * paper or electronic, the input is checked, InvoiceService.ApplyInvoice is called, and the
 * outcome goes back to the caller. OnInitializedAsync seeds the amount text and its upper bound
 * from the passed-in InvoiceParam and resets the type to paper. BuildRenderTree binds the amount
 * input, the fill button and the type options to that state, so each click or keystroke re-renders
 * the form. OnConfirm validates, builds a fresh request, awaits the optional callback and closes
 * the dialog with the result. The invoice type is written directly onto the caller's InvoiceParam
 * object.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Invoice;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Order
{
    /// <summary>
    /// 开票
    /// </summary>
    public class OpenInvoiceDialog : BaseDialog<ApplyInvoiceResultVModel>
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string ScopeId = "b-raxwjexjxe";

        /// <summary>
        /// 开票参数
        /// </summary>
        [Parameter]
        public ApplyInvoiceRequestVModel InvoiceParam { get; set; }

        /// <summary>
        /// 开票回调
        /// </summary>
        [Parameter]
        public Func<ApplyInvoiceRequestVModel, ApplyInvoiceResultVModel, Task> OpenInvoiceCallBack { get; set; }

        /// <summary>
        /// 开票金额（字符串）
        /// </summary>
        private string InvoiceAmountStr = string.Empty;

        /// <summary>
        /// 最大开票金额
        /// </summary>
        private decimal maxInvoiceAmount = 0;

        /// <summary>
        /// 金额输入框
        /// </summary>
        private DallalinInput inputComp;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override Task OnInitializedAsync()
        {
            // Example: an InvoiceAmount of 100 pre-fills the box with that amount and caps the
            // input at 100.
            InvoiceAmountStr = InvoiceParam.InvoiceAmount.ToStr();
            maxInvoiceAmount = InvoiceParam.InvoiceAmount;

            // Paper invoice is preselected every time the dialog opens, overriding whatever type
            // the caller passed.
            InvoiceParam.InvoiceType = InvoiceType.Invoice;

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// 确认开票
        /// </summary>
        /// <returns></returns>
        private async Task OnConfirm()
        {
            ///基础校验
            await Invoke(async () =>
            {
                // The text is converted only here, not while typing. Anything that yields 0 or
                // less is stopped by the check below.
                var inputMoney = InvoiceAmountStr.ToDecimal(0);
                // This throw sits outside the inner try block, so this case is not turned into an
                // ErrMsg result and this method does not close the dialog.
                if (InvoiceParam.OrderType <= 0 || InvoiceParam.InvoiceType <= 0)
                {
                    throw new MessageException("开票参数异常");
                }
                // Both checks show a message and return without closing, leaving the dialog open
                // for correction. Example: with InvoiceAmount 100, entering 120 reports that the
                // amount cannot exceed 100, while 100 or 0.01 pass on.
                if (inputMoney <= 0)
                {
                    await AlertDialog.ShowErrorMessage("开票金额必须大于0");
                    return;
                }
                if (inputMoney > InvoiceParam.InvoiceAmount)
                {
                    await AlertDialog.ShowErrorMessage($"开票金额不能大于{InvoiceParam.InvoiceAmount}");
                    return;
                }

                // Created before the try, so the catch block has an object to record the error on
                // even when the service call never returns.
                ApplyInvoiceResultVModel result = new ApplyInvoiceResultVModel();

                ///执行开票
                try
                {
                    InvoiceService serivce = new InvoiceService();
                    // A new request is built instead of sending InvoiceParam, so the typed amount
                    // replaces InvoiceAmount without altering the caller's object. A StaffId of 0
                    // falls back to the logged-in user's staff id.
                    ApplyInvoiceRequestVModel param = new ApplyInvoiceRequestVModel
                    {
                        OrderType = InvoiceParam.OrderType,
                        OrderId = InvoiceParam.OrderId,
                        OrderSerial = InvoiceParam.OrderSerial,
                        OrderAmount = InvoiceParam.OrderAmount,
                        WithOutCradInvoiceAmount = InvoiceParam.WithOutCradInvoiceAmount,
                        CardId = InvoiceParam.CardId,
                        StaffId = InvoiceParam.StaffId == 0 ? ServiceContext.Current.User.StaffId : InvoiceParam.StaffId,
                        InvoiceAmount = inputMoney,
                        InvoiceType = InvoiceParam.InvoiceType
                    };
                    // The service call runs under the loading overlay with the given waiting text.
                    // If ApplyInvoice throws, result keeps the empty object created above.
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        result = await serivce.ApplyInvoice(param);
                    }, "加载中，请稍候...");
                    // Treated as failure when no invoice records came back or an error message is
                    // present. The message falls back to a generic one, and the return keeps the
                    // dialog open without running the callback.
                    if (result.InvoiceRecrods.Count == 0 || !result.ErrMsg.IsNullOrEmpty())
                    {
                        string errMsg = result.ErrMsg.IsNullOrEmpty() ? "开票异常" : result.ErrMsg;
                        await AlertDialog.ShowErrorMessage(errMsg);
                        return;
                    }
                    // The callback gets the original InvoiceParam, whose InvoiceAmount is still
                    // the starting amount, not the typed one.
                    if (OpenInvoiceCallBack != null)
                    {
                        await OpenInvoiceCallBack?.Invoke(InvoiceParam, result);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the service or from the callback do not leave the dialog open;
                    // their message travels on the result passed to Close.
                    result.ErrMsg = ex.Message;
                }

                // Reached after success or after a caught exception. Validation failures and
                // failed results have already returned.
                await Close(result);
            });
        }

        /// <summary>
        /// 键盘输出前，调整光标位置
        /// </summary>
        /// <returns></returns>
        private async Task OnBeforSendKey()
        {
            // Runs before the on-screen keyboard sends a key, so that the amount box has focus and
            // receives the keystroke. Nothing happens while inputComp is null.
            await Invoke(async () =>
            {
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }
                return;
            });
        }

        /// <summary>
        /// 构建界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each call site uses a fixed sequence number so the renderer can match frames across
            // renders. The conditional tip and the helper regions keep their own fixed numbers
            // too.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal open-invoice-modal");
            builder.AddAttribute(2, "data-flag", "OpenInvoiceDialog");
            builder.AddAttribute(3, ScopeId);

            ///标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, ScopeId);
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {ScopeId}>开票信息确认</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The header close button calls Close with no result, unlike OnConfirm.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(11, ScopeId);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
            builder.CloseElement();
            builder.CloseElement();

            ///内容
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body open-invoice-modal__body");
            builder.AddAttribute(15, ScopeId);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "open-invoice-modal__body-main");
            builder.AddAttribute(18, ScopeId);
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-modal-form open-invoice-modal-form");
            builder.AddAttribute(21, ScopeId);

            ///开票类型
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-modal-form__item");
            builder.AddAttribute(24, ScopeId);
            builder.AddMarkupContent(25, $"<div class=\"m-modal-form__label\" {ScopeId}>开票类型</div>");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "m-modal-form__control");
            builder.AddAttribute(28, ScopeId);
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "invoiceType");
            builder.AddAttribute(31, ScopeId);
            // Each option opens its own region at 32 or 33, so the helper's inner sequence numbers
            // can restart at 0 for both.
            BuildInvoiceTypeItem(builder, 32, InvoiceType.Invoice, "纸质发票");
            BuildInvoiceTypeItem(builder, 33, InvoiceType.ElectronicInvoice, "电子发票");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            ///开票金额
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "m-modal-form__item open-invoice-modal-form__item");
            builder.AddAttribute(36, ScopeId);
            builder.AddMarkupContent(37, $"<div class=\"m-modal-form__label\" {ScopeId}>开票金额</div>");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "m-modal-form__control");
            builder.AddAttribute(40, ScopeId);
            builder.OpenComponent<DallalinInput>(41);
            builder.AddComponentParameter(42, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-right m-modal-form__dallalin-stepper--input");
            builder.AddComponentParameter(43, "PlaceHolder", "请输入开票金额");
            builder.AddComponentParameter(44, "Min", "0");
            // Bound to the snapshot taken on init, so the limit stays put even if InvoiceParam
            // changes later.
            builder.AddComponentParameter(45, "Max", maxInvoiceAmount.ToString());
            builder.AddComponentParameter(46, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(47, "UseInputEvent", true);
            builder.AddComponentParameter(48, "InputType", DallalinInput.DallalinInputType.Decimal);
            builder.AddComponentParameter(49, "ShowClear", true);
            builder.AddComponentParameter(50, "IsAutoFocus", true);
            builder.AddComponentParameter(51, "Value", InvoiceAmountStr);
            // Two-way binding: each change writes the text back to InvoiceAmountStr, which
            // OnConfirm and the next render read.
            builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => InvoiceAmountStr = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            ///一键填入
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "fill-row");
            builder.AddAttribute(55, ScopeId);
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "fill-row__btn");
            // Restores the full starting amount. The event callback re-renders, so the input picks
            // up the new Value.
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InvoiceAmountStr = maxInvoiceAmount.ToString()));
            builder.AddAttribute(59, ScopeId);
            builder.AddMarkupContent(60, "一键填入推荐金额");
            builder.CloseElement();
            builder.CloseElement();

            ///数字键盘
            builder.OpenComponent<NumberKeyboardCompForSystem>(61);
            builder.AddComponentParameter(62, "Class", "open-invoice-modal__keyboard");
            // Keys from the on-screen keyboard go through OnBeforSendKey first, which refocuses
            // the amount input.
            builder.AddComponentParameter(63, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();

            // Evaluated on every render, so the note appears or disappears as a type option is
            // clicked. It sits inside the body, after the keyboard.
            if (InvoiceParam.InvoiceType == InvoiceType.ElectronicInvoice)
            {
                builder.AddMarkupContent(64, $"<div class=\"tips\" {ScopeId}>本次操作仅作为您已为顾客开发票标记，实际开票以线下税控软件操作为准</div>");
            }
            builder.CloseElement();

            ///底部按钮
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "m-modal__footer");
            builder.AddAttribute(67, ScopeId);
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(70, ScopeId);
            builder.OpenElement(71, "button");
            builder.AddAttribute(72, "class", "m-modal__btn m-modal__btn--primary");
            // Confirm is the only button that closes with a result built from ApplyInvoice.
            builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnConfirm)));
            builder.AddAttribute(74, ScopeId);
            builder.AddMarkupContent(75, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 构建开票类型选项
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="sequence"></param>
        /// <param name="type"></param>
        /// <param name="title"></param>
        private void BuildInvoiceTypeItem(RenderTreeBuilder builder, int sequence, InvoiceType type, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            // Adds the selected class only to the option that matches the current
            // InvoiceParam.InvoiceType.
            builder.AddAttribute(1, "class", "invoiceType__item " + (InvoiceParam.InvoiceType == type ? "selected" : ""));
            // Clicking writes the type straight onto the caller's InvoiceParam. The lambda
            // captures this call's type, so each option sets its own value.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InvoiceParam.InvoiceType = type));
            builder.AddAttribute(3, ScopeId);
            builder.AddMarkupContent(4, title);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
