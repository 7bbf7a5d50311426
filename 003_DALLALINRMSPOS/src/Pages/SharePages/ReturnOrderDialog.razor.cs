/*
 * Renders a return-order dialog for a point-of-sale order and closes it with a
 * ReturnOrderDialogResult holding the chosen reason and a print flag. OnInitializedAsync seeds the
 * print flag from the cached online config. BuildRenderTree draws the header, the body and the
 * footer by hand. The body's refund table comes from BuildRefundContent, which emits one
 * BuildPayRow row per supported successful payment. ReasonSelectComp and the print switch write
 * back into the private fields through callbacks, and Submit reads those fields and closes the
 * dialog only once a reason text is set.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// Hand-written Blazor component: markup is produced in BuildRenderTree rather than in a
    /// template, so every element carries the CssScope attribute explicitly so that scoped styles
    /// still apply.
    /// </summary>
    public class ReturnOrderDialog: BaseDialog<ReturnOrderDialogResult>
    {
        /// <summary>
        /// Emitted as a valueless attribute on every element, including inside raw markup strings,
        /// so scoped CSS rules match.
        /// </summary>
        private const string CssScope = "b-tkrhtq667r";
        /// <summary>
        /// Compared against each consumption promo's PromoCode cast to int, to decide whether the
        /// ticket-coupon notice is shown.
        /// </summary>
        private const int TicketPromoCode = 5000001;
        /// <summary>
        /// Amount style for counts such as coupons or points; MoneyAmountClass adds the extra
        /// b-cn-money class for monetary amounts.
        /// </summary>
        private const string PlainAmountClass = "pay-amount pay-amount--color-highlight";
        private const string MoneyAmountClass = "pay-amount b-cn-money pay-amount--color-highlight";

        /// <summary>
        /// When null, the refund-method panel renders its title with an empty body, and the reason
        /// and print controls still work.
        /// </summary>
        [Parameter]
        public ConsumptionLogic? OrderLogic { get; set; }

        /// <summary>
        /// Filled only by ReasonSelectComp's id callback; Submit copies it into the result without
        /// validating it.
        /// </summary>
        private long reasonId;
        private string reasonText;
        /// <summary>
        /// Value returned as PrintKitBill; it starts from the OrderRefundAutoPrint setting and
        /// changes only through OnPrintSetChanged.
        /// </summary>
        private bool printKitBill;
        /// <summary>
        /// Reads the config after base initialization so the switch renders with the configured
        /// default on the first pass.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Invoke(() =>
            {
                printKitBill = DataCache.Instance.OnlineConfig.OrderRefundAutoPrint;
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Runs from the confirm button; the dialog closes with a result only when a reason text is
        /// present.
        /// </summary>
        public async override Task Submit()
        {
            await Invoke(async () =>
            {
                // Only the text is checked, so a reason is required but reasonId may still hold
                // its default 0.
                if (reasonText.IsNullOrWhiteSpace())
                {
                    // The dialog stays open after this error so the operator can pick a reason and
                    // confirm again.
                    await AlertDialog.ShowErrorMessage("请选择退单理由！");
                    return;
                }

                var result = new ReturnOrderDialogResult() {
                    PrintKitBill = printKitBill,
                    ReasonId=reasonId,
                    ReasonName=reasonText
                };
                await Close(result);
            });
        }

        /// <summary>
        /// Target of the print switch's ValueChanged callback.
        /// </summary>
        private async Task OnPrintSetChanged(bool v1) {
            // Only when the permission check passes is the new value stored. If it fails,
            // printKitBill keeps its old value, and the switch shows that value again on the next
            // render.
            if (await RightVerifyPower(Role.PosOperateType.R00002010))
            {
                this.printKitBill = v1;
            }
        }

        /// <summary>
        /// Sequence numbers here are fixed literals, and the helper methods reuse their own number
        /// ranges, so the diff pairs elements by position in the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal return-order-modal");
            builder.AddAttribute(2, "data-flag", "ReturnOrderDialog");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>退单</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Close with no result is the cancel path, shared by this icon and the cancel button.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "content");
            builder.AddAttribute(18, CssScope);

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "panel");
            builder.AddAttribute(21, CssScope);
            builder.AddMarkupContent(22, $"<div class=\"panel__title\" {CssScope}>退款方式选择</div>");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "panel__content");
            builder.AddAttribute(25, CssScope);
            // Guard needed because BuildRefundContent dereferences OrderLogic without checking it.
            if (OrderLogic != null)
            {
                BuildRefundContent(builder);
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "panel");
            builder.AddAttribute(28, CssScope);
            builder.AddMarkupContent(29, $"<div class=\"panel__title\" {CssScope}>退单原因</div>");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "panel__content");
            builder.AddAttribute(32, CssScope);
            // Two-way binding done by hand: the current text and id go down as parameters, and the
            // Changed callbacks write the selection back into the fields Submit reads.
            builder.OpenComponent<ReasonSelectComp>(33);
            builder.AddComponentParameter(34, "RType", ReasonTypeEnum.ReturnOrder);
            builder.AddComponentParameter(35, "SelectedReasonText", reasonText);
            builder.AddComponentParameter(36, "SelectedReasonTextChanged", EventCallback.Factory.Create<string>(this, value => reasonText = value));
            builder.AddComponentParameter(37, "SelectedReasonId", reasonId);
            builder.AddComponentParameter(38, "SelectedReasonIdChanged", EventCallback.Factory.Create<long>(this, value => reasonId = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "m-modal__footer");
            builder.AddAttribute(41, CssScope);
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "action");
            builder.AddAttribute(44, CssScope);

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "action__item switchs");
            builder.AddAttribute(47, CssScope);
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "switchs__item");
            builder.AddAttribute(50, CssScope);
            builder.AddMarkupContent(51, $"<label class=\"switchs__item-text\" {CssScope}><span {CssScope}>打印后厨单或标签</span></label>");
            // Switch is shown as is to any operator; the permission check runs only when it is
            // toggled.
            builder.OpenComponent<BootstrapBlazor.Components.Switch>(52);
            builder.AddComponentParameter(53, "Value", printKitBill);
            // The callback routes through OnPrintSetChanged, not a direct assignment, so each
            // toggle is gated by the R00002010 permission.
            builder.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnPrintSetChanged));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "action__item");
            builder.AddAttribute(57, CssScope);
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(60, CssScope);
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(64, CssScope);
            builder.AddMarkupContent(65, "取消");
            builder.CloseElement();
            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "class", "m-modal__btn m-modal__btn--primary");
            // Same handler as the confirm action, so validation and closing happen in Submit.
            builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            builder.AddAttribute(69, CssScope);
            builder.AddMarkupContent(70, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Emits optional notices and then a three-column table of payment, refund way and amount.
        /// It must be called only when OrderLogic is non-null.
        /// </summary>
        private void BuildRefundContent(RenderTreeBuilder builder)
        {
            // The points notice appears only for a positive score, for example a score of 20
            // produces one line naming 20 points to be revoked.
            if (OrderLogic.Consumption.Score > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, CssScope);
                builder.AddMarkupContent(2, "本单消费获得的");
                builder.AddContent(3, OrderLogic.Consumption.Score);
                builder.AddMarkupContent(4, "积分将被撤销");
                builder.CloseElement();
            }

            // Any single matching promo is enough to show the notice once, however many match.
            if (OrderLogic.ConsumptionPromos.Any(p => (int)p.PromoCode == TicketPromoCode))
            {
                builder.AddMarkupContent(5, $"<div {CssScope}>本单有使用票券优惠，退单后将原路退回</div>");
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "table-compo pay-table");
            builder.AddAttribute(8, CssScope);
            builder.AddMarkupContent(9,
                $"<div class=\"table-compo__thead pay-table__thead\" {CssScope}>" +
                $"<div class=\"table-compo__tr pay-table__tr\" {CssScope}>" +
                $"<div class=\"table-compo__th pay-table__th\" {CssScope}>结算方式</div>" +
                $"<div class=\"table-compo__th pay-table__th\" {CssScope}>退回方式</div>" +
                $"<div class=\"table-compo__th pay-table__th\" {CssScope}>退回数额</div>" +
                "</div></div>");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "table-compo__tbody pay-table__tbody");
            builder.AddAttribute(12, CssScope);

            // Each payment gives at most one row, and a type not matched by any branch below gives
            // no row at all.
            foreach (var payModel in OrderLogic.Pays)
            {
                var pay = payModel.Pay;
                // Failed or unfinished payments are skipped, so they never show up as refundable.
                if (!pay.IsSuccessPay)
                {
                    continue;
                }

                var type = pay.PaymentPatternType;
                // Platform coupons show a count, not money: a pay with CouponCounts 2 shows "2 张"
                // with a space, whereas the voucher branch writes the count without one.
                if (type == PaymentPatternType.MeituanCoupon || type == PaymentPatternType.KoubeiCoupon || type == PaymentPatternType.DouyinCoupon)
                {
                    BuildPayRow(builder, type, pay.PaymentSubName, "原路退回", PlainAmountClass, $"{pay.CouponCounts} 张");
                }
                else if (type == PaymentPatternType.Voucher)
                {
                    BuildPayRow(builder, type, pay.PaymentSubName, "线下退款", PlainAmountClass, $"{pay.CouponCounts}张");
                }
                else if ((int)type == 999 || type == PaymentPatternType.Cash || type == PaymentPatternType.BankCard)
                {
                    BuildPayRow(builder, type, pay.PaymentSubName, "线下退款", MoneyAmountClass, $"{pay.PaidAmount}");
                }
                else if (type == PaymentPatternType.MemberScore)
                {
                    // Points are shown from UsedScore with the points suffix, for example 150
                    // shows "150分".
                    BuildPayRow(builder, type, pay.PaymentSubName, "原路退回", PlainAmountClass, $"{pay.UsedScore}分");
                }
                else if (type == PaymentPatternType.MemberBalance || type == PaymentPatternType.WeChatPay || type == PaymentPatternType.AliPay)
                {
                    // Balance and online wallet payments show the original-route wording with
                    // PaidAmount formatted by default string conversion.
                    BuildPayRow(builder, type, pay.PaymentSubName, "原路退回", MoneyAmountClass, $"{pay.PaidAmount}");
                }
                else if (type == PaymentPatternType.OnAccount)
                {
                    // On-account payments get their own wording, which reverses the credit instead
                    // of refunding it.
                    BuildPayRow(builder, type, pay.PaymentSubName, "撤销挂账", MoneyAmountClass, $"{pay.PaidAmount}");
                }
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Static because it uses only its arguments and constants. It is called once per row with
        /// the same sequence numbers, so sibling rows are diffed by their order in Pays.
        /// </summary>
        private static void BuildPayRow(RenderTreeBuilder builder, PaymentPatternType type, string subName, string refundWay, string amountClass, string amountText)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "table-compo__tr pay-table__tr");
            builder.AddAttribute(22, CssScope);

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "table-compo__td pay-table__td");
            builder.AddAttribute(25, CssScope);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "pay-name");
            builder.AddAttribute(28, CssScope);
            builder.OpenElement(29, "div");
            // The icon modifier is the enum's numeric value, for example a type with value 3
            // yields "pay-name__icon--3", so each payment type needs a matching CSS class.
            builder.AddAttribute(30, "class", "pay-name__icon pay-name__icon--" + ((int)type).ToString());
            builder.AddAttribute(31, CssScope);
            builder.CloseElement();
            builder.OpenElement(32, "span");
            builder.AddAttribute(33, "class", "pay-name__text");
            builder.AddAttribute(34, CssScope);
            builder.AddContent(35, subName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "table-compo__td pay-table__td");
            builder.AddAttribute(38, CssScope);
            builder.OpenElement(39, "span");
            builder.AddAttribute(40, "class", "pay-amount");
            builder.AddAttribute(41, CssScope);
            builder.AddContent(42, refundWay);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "table-compo__td pay-table__td");
            builder.AddAttribute(45, CssScope);
            builder.OpenElement(46, "span");
            // Chosen per branch by the caller, so counts and monetary amounts can be styled
            // differently in the same column.
            builder.AddAttribute(47, "class", amountClass);
            builder.AddAttribute(48, CssScope);
            builder.AddContent(49, amountText);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

    }

    /// <summary>
    /// Values are set only inside this assembly, through the internal setters, and the dialog fills
    /// them in Submit.
    /// </summary>
    public class ReturnOrderDialogResult
    {
        /// <summary>
        /// Carries the switch state at submit time, which may differ from the configured default if
        /// a permitted operator toggled it.
        /// </summary>
        public bool PrintKitBill { get; internal set; }
        public long ReasonId { get; internal set; }
        public string ReasonName { get; internal set; }
    }
}
