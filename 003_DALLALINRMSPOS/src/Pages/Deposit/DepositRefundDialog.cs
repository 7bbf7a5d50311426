/*
 * Renders and runs a dialog that refunds a deposit order. It shows the deposit's details and lets
 * the operator enter a refund amount and reason. On submit it checks the operator's permission,
 * checks any linked consumption bill, and asks the deposit service for the refund. When that
 * outcome is unclear, it re-queries the refund status by the same trade number. The markup is
 * built by hand through helpers that open scoped elements at fixed sequence offsets, and
 * `refundAmount` is shared between the amount input binding and `Submit`.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    /// <summary>
    /// 退订金对话框组件
    /// </summary>
    public class DepositRefundDialog : BaseDialog<DepositRefundResponseModel>
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-ieuce73yow";

        /// <summary>
        /// Must be set before initialization, because `OnInitializedAsync` and several render lines
        /// read `Detail` without a null check.
        /// </summary>
        [Parameter]
        public DepositOrderDetailViewModel Detail { get; set; }

        /// <summary>
        /// 金额是否只读
        /// </summary>
        [Parameter]
        public bool IsAmountReadOnly { get; set; }

        /// <summary>
        /// The parsed refund amount, sent as both `RefundAmount` and `OperationAmount` in the
        /// refund request.
        /// </summary>
        private decimal refundAmount;

        private string remark;


        /// <summary>
        /// String bridge for the `DallalinInput` binding, so the text the input holds is stored as
        /// a decimal through the `ToStr`/`ToDecimal` extensions.
        /// </summary>
        public string RefundAmountStr
        {
            get => refundAmount.ToStr();
            set => refundAmount = value.ToDecimal();
        }

        protected override async Task OnInitializedAsync()
        {
            // Defaults the refund to the full refundable balance; with `RemainAmount` 120.50 the
            // input starts at that value unless the operator edits it.
            refundAmount = Detail.RemainAmount;
            await base.OnInitializedAsync();
        }

        public override async Task Close()
        {
            await base.Close();
        }

        public override async Task Submit()
        {
            // The permission check runs before anything else, and a refusal returns without a
            // message or closing the dialog.
            if (!await RightVerifyPower(Role.PosOperateType.Deposit_Refund, 0))
            {
                return;
            }
            // A null or empty reason is replaced by fixed text saying no reason was entered, so
            // the request always carries a remark.
            var refundReason = string.IsNullOrEmpty(remark) ? "未填写退款原因" : remark;

            // Starts as an empty instance so the status-query catch below can set `ErrMsg` even
            // when the refund call threw before assigning a result.
            var result = new DepositRefundResponseModel
            {

            };

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The trade number joins three parts: the numeric value of the `PayScene` member
                // (format "d" yields the underlying integer), the shop code, and a snowflake id.
                // It is made once per submit, outside the try, so the refund call and the later
                // status query use the same number.
                var refundTradeNo = $"{Enum.Format(typeof(PayScene), PayScene.定金退款季候码, "d")}" +
                $"{ShopConfig.Instance.ShopCode}" +
                $"{SnowFlakeUtil.GetId()}";
                var isError = false;
                try
                {
                    // A positive `ConsumptionId` links the deposit to a bill. That bill must exist
                    // and be in the settled status, or the dialog shows a message and closes with
                    // a null result without calling the refund service.
                    if (Detail.ConsumptionId > 0)
                    {
                        var orderBusiness = new OrderBusiness();
                        var consumptionInfo = orderBusiness.GetConsumptionById(Detail.ConsumptionId); ;
                        if (consumptionInfo == null)
                        {
                            await AlertDialog.ShowInfoMessage("消费单不存在，无法执行退款");
                            await Close(null);
                            return;
                        }

                        if (consumptionInfo.ConsumptionStatus != ((int)ConsumptionStatus.结账))
                        {
                            await AlertDialog.ShowInfoMessage("消费单未结账，无法执行退款");
                            await Close(null);
                            return;
                        }
                    }

                    // `IsOnlyRefund` is always true here, and the amount entered by the operator
                    // is used for both amount fields.
                    result = await new DepositService().DepositOrderRefundAsync(new DepositOrderRefundParamModel
                    {
                        BusinessId = Detail.Id,
                        RefundAmount = refundAmount,
                        OperationAmount = refundAmount,
                        IsOnlyRefund = true,
                        TradeNo = refundTradeNo,
                        Remark = refundReason
                    });

                    // Only a reported success closes the dialog at this point; any other status
                    // sets `isError` so the outcome is re-queried below instead of trusted.
                    if (result.PayStatus == PayStatus.PaymentSucceeded)
                    {
                        await AlertDialog.ShowInfoMessage("退款成功");
                        await Close(result);
                        return;
                    }
                    // Reached when the call returned without throwing but not with success;
                    // `PaymentSucceeded` is the only status that closes the dialog directly.
                    isError = true;
                }
                catch (Exception ex)
                {
                    // A MessageException shows its message and leaves the dialog open; any
                    // other exception marks the outcome as unknown so the status is re-queried
                    // rather than reported as a failure.
                    if (ex is not MessageException)
                    {
                        isError = true;
                    }
                    else
                    {
                        // The dialog stays open here and `isError` stays false, so the operator
                        // can correct the input and submit again.
                        await AlertDialog.ShowErrorMessage(ex.Message);
                    }
                }

                // This block runs after an unexpected exception, or when the service returns a
                // status other than success without throwing; the status is re-queried and the
                // outcome is reported.
                if (isError)
                {
                    try
                    {
                        // Looks up the refund by the trade number built above, which the refund
                        // request also carried.
                        result = await new DepositService().DepositOrderRefundSearchAsync(refundTradeNo);
                    }
                    catch (Exception ex)
                    {
                        // If the query itself fails, the earlier result is kept and only its error
                        // text is replaced with the exception message.
                        result.ErrMsg = ex.Message;
                    }

                    if (result.PayStatus == PayStatus.PaymentSucceeded)
                    {
                        await AlertDialog.ShowInfoMessage("退款成功");
                        await Close(result);
                        return;
                    }

                    // Falls back to a generic failure message when no error text is present. The
                    // failed result is still passed to `Close`, so the dialog ends either way
                    // after a re-query.
                    result.ErrMsg = result.ErrMsg.IsNullOrEmpty() ? "退款失败" : result.ErrMsg;
                    await AlertDialog.ShowErrorMessage(result.ErrMsg);
                    await Close(result);
                }

            }, "加载中，请稍候...");

        }

        /// <summary>
        /// 界面布局
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position, and each `OpenScopedElement` call
            // uses three of them (n, n+1, n+2). That is why the `data-flag` attribute takes 3
            // after the opening at 0.
            OpenScopedElement(builder, 0, "div", "m-modal refund-modal");
            builder.AddAttribute(3, "data-flag", "DepositRefundDialog");

            // 标题栏
            OpenScopedElement(builder, 4, "div", "m-modal__header");
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>退订金</div>");
            OpenScopedElement(builder, 8, "div", "m-modal__close-btn");
            // `Close()` without a result is the same path the cancel button uses.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容区
            OpenScopedElement(builder, 20, "div", "m-modal__body refund-modal__body");
            OpenScopedElement(builder, 23, "div", "body-layout");

            // 客户信息
            OpenScopedElement(builder, 26, "div", "body-layout__header");
            // The customer block appears only when a name or phone is non-blank; otherwise the
            // header div is still emitted, but empty.
            if (!string.IsNullOrWhiteSpace(Detail?.CustomerName) || !string.IsNullOrWhiteSpace(Detail?.CustomerPhone))
            {
                OpenScopedElement(builder, 29, "div", "customer-info");
                OpenScopedElement(builder, 32, "div", "customer-info__name");
                builder.AddContent(35, Detail?.CustomerName ?? "");
                builder.CloseElement();
                OpenScopedElement(builder, 36, "div", "customer-info__phone");
                builder.AddContent(39, Detail?.CustomerPhone ?? "");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            OpenScopedElement(builder, 40, "div", "body-layout__body");
            OpenScopedElement(builder, 43, "div", "m-modal-form  refund-modal-form");

            // 订金信息
            OpenScopedElement(builder, 46, "div", "m-modal-form__item refund-modal-form__item refund-modal-form__item--customize");
            OpenScopedElement(builder, 49, "div", "info");
            // Each `AddInfoItem` call uses sequences n to n+10, so the calls are spaced 20 apart
            // to avoid overlap.
            AddInfoItem(builder, 60, "订单编号", Detail.SerialNumber, "info__value");
            AddInfoItem(builder, 80, "订金类型", Detail.Type.GetDescription(), "info__value");
            // Formatted with two decimals, so a balance of 50 shows as "50.00".
            AddInfoItem(builder, 100, "可退金额", Detail.RemainAmount.ToString("F2"), "info__value b-cn-money");
            AddInfoItem(builder, 120, "收款方式", Detail?.PaymentPatternName ?? "", "info__value b-cn-money");
            builder.CloseElement();
            builder.CloseElement();

            // 退款金额
            OpenFormItem(builder, 140, "退款金额");
            builder.OpenComponent<DallalinInput>(150);
            builder.AddAttribute(151, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-right m-modal-form__dallalin-stepper--input");
            builder.AddAttribute(152, "PlaceHolder", "请输入金额");
            builder.AddAttribute(153, "Min", "0");
            // The upper bound is the same remaining balance shown above, passed as unformatted
            // text.
            builder.AddAttribute(154, "Max", Detail.RemainAmount.ToString());
            builder.AddAttribute(155, "UseInputEvent", true);
            builder.AddAttribute(156, "InputType", DallalinInput.DallalinInputType.Decimal);
            builder.AddAttribute(157, "ShowClear", true);
            builder.AddAttribute(158, "ShowKeyBoard", true);
            builder.AddAttribute(159, "Readonly", IsAmountReadOnly);
            builder.AddAttribute(160, "Value", RefundAmountStr);
            // Writes back through `RefundAmountStr`, so `refundAmount` holds the parsed value that
            // `Submit` sends.
            builder.AddAttribute(161, "ValueChanged", EventCallback.Factory.Create<string>(this, value => RefundAmountStr = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 结算方式
            OpenFormItem(builder, 170, "结算方式");
            // The settlement method is disabled and fixed at value 1 (refund to the original
            // payment method); `Submit` never reads it.
            builder.OpenComponent<Select<int>>(180);
            builder.AddAttribute(181, "class", "m-modal-form__bs-select");
            builder.AddAttribute(182, "PlaceHolder", "请选择");
            builder.AddAttribute(183, "IsDisabled", true);
            builder.AddAttribute(184, "Value", 1);
            builder.AddAttribute(185, "Items", new List<SelectedItem>
            {
                new SelectedItem { Text = "原支付方式退回", Value = "1" },
                new SelectedItem { Text = "现金(人民币)退回", Value = "2" }
            });
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // 退款原因
            OpenFormItem(builder, 190, "退款原因");
            builder.OpenComponent<DallalinInput>(200);
            builder.AddAttribute(201, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
            builder.AddAttribute(202, "PlaceHolder", "请输入退款原因");
            builder.AddAttribute(203, "MaxLength", 40);
            builder.AddAttribute(204, "ShowClear", true);
            builder.AddAttribute(205, "UseInputEvent", true);
            builder.AddAttribute(206, "Value", remark);
            // Updates `remark` on input; `Submit` replaces an empty value with default text.
            builder.AddAttribute(207, "ValueChanged", EventCallback.Factory.Create<string>(this, value => remark = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // These four closes end the form, `body-layout__body`, `body-layout` and
            // `m-modal__body`, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 底部按钮
            OpenScopedElement(builder, 210, "div", "m-modal__footer");
            OpenScopedElement(builder, 213, "div", "m-modal__btns m-modal__btns--avg");
            OpenScopedElement(builder, 216, "button", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(219, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddMarkupContent(220, "取消");
            builder.CloseElement();
            OpenScopedElement(builder, 221, "button", "m-modal__btn m-modal__btn--primary");
            // The confirm button starts the whole refund flow in `Submit`.
            builder.AddAttribute(224, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            builder.AddMarkupContent(225, "确定退款");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the outer `m-modal` div opened at sequence 0.
            builder.CloseElement();
        }

        /// <summary>
        /// 打开带样式类的元素（占用三个序号）
        /// </summary>
        private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
        {
            // Leaves the element open for the caller to add children and close. The scope marker
            // is added as a value-less attribute named by `CssScope`, which the scoped styles
            // match.
            builder.OpenElement(sequence, elementName);
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// 打开表单项及其控件容器，调用方需关闭两层元素
        /// </summary>
        private static void OpenFormItem(RenderTreeBuilder builder, int sequence, string label)
        {
            // Uses sequences n to n+6: the item takes n to n+2, the label n+3, and the control n+4
            // to n+6. Callers place the inner component at n+10 and must close the control and the
            // item themselves.
            OpenScopedElement(builder, sequence, "div", "m-modal-form__item");
            builder.AddMarkupContent(sequence + 3, $"<div class=\"m-modal-form__label\" {CssScope}>{label}</div>");
            OpenScopedElement(builder, sequence + 4, "div", "m-modal-form__control");
        }

        /// <summary>
        /// 订金信息行
        /// </summary>
        private static void AddInfoItem(RenderTreeBuilder builder, int sequence, string label, string value, string valueClass)
        {
            // Opens the item, its control and the value span, then closes all three itself, so
            // callers need no close of their own.
            OpenScopedElement(builder, sequence, "div", "info__item");
            builder.AddMarkupContent(sequence + 3, $"<div class=\"info__label\" {CssScope}>{label}</div>");
            OpenScopedElement(builder, sequence + 4, "div", "info__control");
            OpenScopedElement(builder, sequence + 7, "span", valueClass);
            builder.AddContent(sequence + 10, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
