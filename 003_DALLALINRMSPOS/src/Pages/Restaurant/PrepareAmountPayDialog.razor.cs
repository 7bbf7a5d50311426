/*
 * Takes an open-table prepayment. The user types an amount into DallalinInput or enters it on the
 * number keypad, then either clicks a payment method or scans a code on the register device.
 * OnInitializedAsync prefills the amount and builds the sorted payment-method list. Both the
 * rendered buttons and OnScanReceive read from that list. Both paths end in PreparePay, which
 * checks the amount and passes it, with the chosen method, to the caller's OnPayFunc. The dialog
 * closes with a PrepareAmountPayDialogResult only when that callback returns true.
 */
namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
    using DALLALIN.RMS.Business;
    using DALLALIN.RMS.BusinessLogicCommon.Enums;
    using DALLALIN.RMS.Common.Extends;
    using DALLALIN.RMS.Models.Entitys;
    using DALLALIN.RMS.POS.Components;
    using DALLALIN.RMS.POS.Components.Cores;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;

    /// <summary>
    /// 预先收取押金
    /// </summary>
    public class PrepareAmountPayDialog : BaseDialog<PrepareAmountPayDialogResult>
    {
        /// <summary>
        /// Scope attribute added to every element so the scoped CSS applies; the same literal is
        /// also written inside the markup strings below, so both must change together.
        /// </summary>
        private const string CssScope = "b-8yqdqbwrjk";

        /// <summary>
        /// Supplies MainOrder, whose fees are read once at start to prefill the amount.
        /// </summary>
        [Parameter]
        public ConsumptionLogic OrderLogic { get; set; } = default!;

        /// <summary>
        /// Text of the amount input, kept in step by ValueChanged; it stays a string and is
        /// converted only in PreparePay.
        /// </summary>
        private string currentAmount = "";

        /// <summary>
        /// Set by the reference capture during rendering, so it has no value before the first
        /// render.
        /// </summary>
        private DallalinInput inputComp = default!;

        /// <summary>
        /// The filtered, sorted methods; their order decides both the button order and which
        /// scan-pay entry OnScanReceive takes first.
        /// </summary>
        private List<BiPaymentPatternInfo> paymentPatternInfos = [];

        /// <summary>
        /// Performs the actual payment; true closes the dialog, false leaves it open with the
        /// amount kept so the user can try again.
        /// </summary>
        [Parameter]
        public Func<decimal, BiPaymentPatternInfo, Task<bool>>? OnPayFunc { get; set; }

        protected override bool HandleScanReceive => true;

        protected override async Task OnInitializedAsync()
        {
            // Prefills with the OriginAmount of the first open-table prepayment fee already on the
            // order; with no such fee the input starts at the text of zero.
            currentAmount = OrderLogic.MainOrder.OrderFees.Where(t => t.FeeType == OrderFeeType.OpenTablePrepayment).FirstOrDefault()?.OriginAmount.ToString() ?? decimal.Zero.ToString();
            // Keeps only enabled (IsEnable == 1) methods of the SaoMa, Alipay, Cash and BuyTuan
            // pattern types whose PayScene text contains "100".
            paymentPatternInfos = DataCache.Instance.PaymentTypes.Where(t => t.PaymentPatternType == (int)PaymentPatternType.SaoMa || t.PaymentPatternType == (int)PaymentPatternType.Alipay || t.PaymentPatternType == (int)PaymentPatternType.Cash || t.PaymentPatternType == (int)PaymentPatternType.BuyTuan).Where(x => x.PayScene.Contains(100.ToStr()) && x.IsEnable == 1).ToList() ?? [];
            paymentPatternInfos = paymentPatternInfos.OrderBy(t => t.SortIndex).ToList();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Given to the keypad as BeforSendKey, so focus moves to the amount input before each key
        /// is sent and the key lands there; the null check covers a key pressed before the
        /// reference capture has run.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        private async Task PreparePay(BiPaymentPatternInfo paymentPattern)
        {
            var amount = currentAmount.ToDecimal();
            // Any amount that converts to zero or below is rejected here, so OnPayFunc never sees
            // it.
            if (amount <= decimal.Zero)
            {
                await AlertDialog.ShowErrorMessage("请输入金额");
                return;
            }
            await Invoke(async () =>
            {

                // With no OnPayFunc set, a click or scan does nothing and the dialog stays open.
                if (OnPayFunc != null)
                {
                    var result = await OnPayFunc.Invoke(amount, paymentPattern);

                    if (result)
                    {
                        await Close(new PrepareAmountPayDialogResult());
                    }
                }
            });
        }

        /// <summary>
        /// Scans that do not come from the register device are ignored.
        /// </summary>
        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            if (isFromRegisterDevice)
            {
                var barcodeType = BusinessLogicBiz.GetBarcodeType(scanValue);
                // Only WeChat, Alipay or BuyTuan codes are accepted; any other type shows an error
                // and nothing is paid.
                if (barcodeType != OnlinePaymentAccountType.WeChat && barcodeType != OnlinePaymentAccountType.Alipay && barcodeType != OnlinePaymentAccountType.BuyTuan)
                {
                    await AlertDialog.ShowErrorMessage("无法识别的支付码");
                    return;
                }
                // Whatever the code's type, payment goes through the first SaoMa entry in the
                // sorted list, so a scan works only if such an entry passed the filters in
                // OnInitializedAsync.
                var paymentMethod = paymentPatternInfos.FirstOrDefault(t => t.PaymentPatternType == (int)PaymentPatternType.SaoMa);

                if (paymentMethod == null)
                {
                    await AlertDialog.ShowErrorMessage("没有开通扫码支付");
                    return;
                }

                // The scanned code travels on the payment entry into PreparePay and OnPayFunc,
                // which then applies the same amount check as a click.
                paymentMethod.Barcode = scanValue;

                await PreparePay(paymentMethod!);
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per source position, so the ones inside the payment loop
        /// repeat for every item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal prepare-amount-pay-modal");
            builder.AddAttribute(2, "data-flag", "PrepareAmountPayDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-8yqdqbwrjk>\r\n            开台收押金\r\n        </div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Closes with no result, unlike the close in PreparePay that passes a
            // PrepareAmountPayDialogResult after a successful payment.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-8yqdqbwrjk></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n\r\n    ");

            // 主体
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body prepare-amount-pay-modal__body");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "prepare-amount-pay-modal__body-main");
            builder.AddAttribute(19, CssScope);

            // 金额输入与数字键盘
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "fill-part");
            builder.AddAttribute(22, CssScope);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "fill-part__left");
            builder.AddAttribute(25, CssScope);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "m-keypad-input fill-part__input");
            builder.AddAttribute(28, CssScope);
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-keypad-input__content");
            builder.AddAttribute(31, CssScope);
            builder.OpenComponent<DallalinInput>(32);
            builder.AddComponentParameter(33, "Class", "m-keypad-input__dallalin-stepper");
            builder.AddComponentParameter(34, "PlaceHolder", "请输入金额");
            // Bounds the decimal input to 0 through 99999999.99.
            builder.AddComponentParameter(35, "Min", "0");
            builder.AddComponentParameter(36, "Max", "99999999.99");
            builder.AddComponentParameter(37, "UseInputEvent", true);
            builder.AddComponentParameter(38, "KeyBoardType", WinForms.Controls.KeyBoardType.Null);
            builder.AddComponentParameter(39, "InputType", DallalinInput.DallalinInputType.Decimal);
            builder.AddComponentParameter(40, "ShowClear", true);
            builder.AddComponentParameter(41, "Value", currentAmount);
            // Two-way binding: each input change writes back to currentAmount, which PreparePay
            // reads.
            builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => currentAmount = value));
            builder.AddComponentReferenceCapture(43, component => inputComp = (DallalinInput)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(44, "\r\n\r\n                ");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "fill-part__right");
            builder.AddAttribute(47, CssScope);
            builder.OpenComponent<NumberKeyboardCompForSystem>(48);
            builder.AddComponentParameter(49, "Class", "fill-part__keyboard");
            builder.AddComponentParameter(50, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\r\n\r\n            \r\n            ");

            // 支付方式
            builder.OpenElement(52, "section");
            builder.AddAttribute(53, "class", "method-panel");
            builder.AddAttribute(54, CssScope);
            builder.AddMarkupContent(55, "<div class=\"method-panel__header\" b-8yqdqbwrjk><div class=\"method-panel__title\" b-8yqdqbwrjk>选择支付方式</div></div>\r\n                ");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "method-panel__body");
            builder.AddAttribute(58, CssScope);
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "method-options j-mouse-x-scroll j-mouse-y-scroll");
            builder.AddAttribute(61, CssScope);
            foreach (var paymentMethod in paymentPatternInfos)
            {
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "method-options__item");
                // Each lambda captures its own loop entry, so clicking an item pays with that
                // method.
                builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PreparePay(paymentMethod)));
                builder.AddAttribute(65, CssScope);
                builder.OpenElement(66, "div");
                // The icon modifier is the numeric pattern type; a type value of 3 gives
                // method-options__icon--3.
                builder.AddAttribute(67, "class", "method-options__icon method-options__icon--" + paymentMethod.PaymentPatternType.ToString());
                builder.AddAttribute(68, CssScope);
                builder.CloseElement();
                builder.AddMarkupContent(69, "\r\n                                ");
                builder.OpenElement(70, "span");
                builder.AddAttribute(71, "class", "method-options__title");
                builder.AddAttribute(72, CssScope);
                builder.AddContent(73, paymentMethod.PaymentPatternName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

    }

    /// <summary>
    /// Carries no data; receiving one only tells the caller that OnPayFunc reported success.
    /// </summary>
    public class PrepareAmountPayDialogResult
    {

    }
}
