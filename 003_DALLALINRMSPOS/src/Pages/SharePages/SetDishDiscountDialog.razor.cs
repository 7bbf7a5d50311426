/*
 * A dialog lets the cashier apply either a discount ratio or a fixed reduction amount to one or
 * more order dishes, with a reason, and passes the checked result to the parent through OnSubmit.
 * OnInitializedAsync reads the input rules and preset values from the cached online config and
 * clamps them. BuildRenderTree renders a mode toggle, the input for the current mode, a number
 * keypad, preset chips and a reason picker, all bound two-way to private fields. Submit reads
 * those same fields, validates them, builds a ManualItemDiscountParamVModel and invokes the
 * callback. The promoType field decides which input, presets, suffix and validation apply.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static DALLALIN.RMS.POS.Components.DallalinInput;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Business;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public class SetDishDiscountDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Scope attribute added to every element so scoped CSS selectors match; the same attribute
        /// name is also written literally inside the markup strings for the close icon and the
        /// suffix text, so all of them must change together.
        /// </summary>
        private const string CssScope = "b-6euakyqcam";

        /// <summary>
        /// Dishes being edited; Submit calls Select on it, and Min on it in reduction mode, with no
        /// null check, so it must be set before submitting, while the title rendering tolerates
        /// null or empty.
        /// </summary>
        [Parameter]
        public List<ShowOrderItemVModel> Dishes { get; set; }

        /// <summary>
        /// 菜品保存
        /// </summary>
        [Parameter]
        public EventCallback<ManualItemDiscountEventArgs> OnSubmit { get; set; }
        /// <summary>
        /// Preset discount values shown as chips; after OnInitializedAsync it holds only values in
        /// (0, 10], without duplicates, at most 50.
        /// </summary>
        private List<decimal> oftenDiscounts = new();

        /// <summary>
        /// Preset reduction amounts; after OnInitializedAsync it holds only positive values,
        /// without duplicates, at most 50, with no upper bound.
        /// </summary>
        private List<decimal> oftenReduces = new();
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            discountRule = DataCache.Instance.OnlineConfig.SingleItemDiscount;
            reductionRule = DataCache.Instance.OnlineConfig.SingleItemReduction;
            // Any rule outside 1..3 falls back to 3, the setting under which both the typed input
            // and the presets are shown; for example a config value of 0 or 5 becomes 3.
            if (discountRule < 1 || discountRule > 3)
            {
                discountRule = 3;
            }
            if (reductionRule < 1 || reductionRule > 3)
            {
                reductionRule = 3;
            }
            oftenDiscounts = DataCache.Instance.OnlineConfig.SingleItemDiscountFixedValue;
            oftenReduces = DataCache.Instance.OnlineConfig.SingleItemReductionFixedValue;
            // The config lists may be null; they are replaced with empty lists so the LINQ filters
            // below do not throw.
            if (oftenDiscounts == null) oftenDiscounts = new();
            if (oftenReduces == null) oftenReduces = new();

            // Filter keeps the first occurrence order; for example [8, 8, 0, 12, 9.5] becomes [8,
            // 9.5].
            oftenDiscounts = oftenDiscounts.Where(t => t > 0 && t <= 10).Distinct().Take(50).ToList();
            oftenReduces = oftenReduces.Where(t => t > 0).Distinct().Take(50).ToList();
        }
        /// <summary>
        /// Mode selected by the radio list: 1 means discount, 2 means reduction; Submit and the
        /// render code treat any value other than 1 as reduction.
        /// </summary>
        private int promoType = 1;

        /// <summary>
        /// Writes the chosen preset into the same string the discount input is bound to, so it
        /// appears in the input on the next render and Submit parses it like typed text.
        /// </summary>
        private void SetDiscount(decimal dis)
        {
            discount = dis.ToString("g0");
        }

        private void SetReduceAmount(decimal reduceAmount)
        {
            this.reduceAmount = reduceAmount.ToStr();
        }

        /// <summary>
        /// Passed to the keypad as BeforSendKey; it asks the JS function whether a text field has
        /// focus and, if none does, focuses the input of the current mode so the key lands there.
        /// The null checks cover the time before the reference is captured.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFocus)
                {
                    if (promoType == 1 && inputDiscountComp != null)
                        await inputDiscountComp.FocusAsync();
                    else if (promoType != 1 && inputReduceComp != null)
                        await inputReduceComp.FocusAsync();
                }
            });
        }

        /// <summary>
        /// Bound to the reason picker; stays 0 if no reason id is selected, and Submit checks only
        /// the reason text.
        /// </summary>
        private long reasonId = 0;

        private string reasonText;
        /// <summary>
        /// Raw text of the discount input; kept separately from reduceAmount so switching modes and
        /// back keeps each typed value.
        /// </summary>
        private string discount;

        private string reduceAmount;

        /// <summary>
        /// Rule 2 makes the input read-only and hides the keypad, rule 1 hides the preset chips,
        /// rule 3 shows both; reductionRule does the same for reduction mode.
        /// </summary>
        private int discountRule;
        private int reductionRule;

        /// <summary>
        /// Filled by reference capture only when the discount input is rendered; inputReduceComp is
        /// filled the same way in reduction mode.
        /// </summary>
        private DallalinInput inputDiscountComp;

        private DallalinInput inputReduceComp;


        /// <summary>
        /// Validation failures throw MessageException, which ends the delegate before OnSubmit
        /// runs; the last delegate passed to Invoke sets CanClosed to true.
        /// </summary>
        public override Task Submit()
        {
            return Invoke(async () =>
            {
                decimal amoutParam = default;
                if (promoType == 1)
                {
                    // Empty or unparsable text becomes 0 and is rejected by the check below. The
                    // range is exclusive on both ends: 8.5 passes, while 0 and 10 are rejected.
                    amoutParam = discount.ToDecimal(decimal.Zero);
                    if (amoutParam <= decimal.Zero || amoutParam >= 10) throw new MessageException("折扣范围在0到10之间");
                }
                else
                {
                    amoutParam = reduceAmount.ToDecimal(decimal.Zero);
                    if (amoutParam <= decimal.Zero) throw new MessageException("减免金额必需大于0");
                    // The limit is the smallest ItemOriginAmount among the selected dishes, so a
                    // batch reduction fits every dish; with dishes of 30 and 12, 12 passes and
                    // 12.01 is rejected.
                    var maxAmount = Dishes.Min(t => t.Item.ItemOriginAmount);
                    if (amoutParam > maxAmount)
                    {
                        throw new MessageException($"减免金额必需小于商品金额：{maxAmount}");
                    }
                }
                // The reason is checked only after the amount; a missing reason shows an error
                // dialog and returns without throwing, so OnSubmit is not invoked.
                if (reasonText.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("请填写原因");
                    return;
                }
                // Each selected dish contributes its Id; the numeric mode is mapped to the
                // DiscountType enum, and DiscountOrAmount holds a ratio or a money amount
                // depending on Type.
                var param = new ManualItemDiscountParamVModel
                {
                    GroupUniFlags = Dishes.Select(t => t.Id).ToList(),
                    ReasonId = reasonId,
                    ReasonName = reasonText,
                    DiscountOrAmount = amoutParam,
                    Type = (promoType == 1 ? ManualItemDiscountParamVModel.DiscountType.Discount
                            : ManualItemDiscountParamVModel.DiscountType.Reduction)
                };
                // Sender lets the parent reach this dialog instance when handling the result.
                await OnSubmit.InvokeAsync(new ManualItemDiscountEventArgs
                {
                    Sender = this,
                    Data = param,
                });

            }, null, () => { CanClosed = true; return Task.CompletedTask; });
        }

        /// <summary>
        /// Hand-written render tree; each sequence number must stay fixed for its call site so
        /// Blazor can diff renders. The two input branches use separate number ranges, so switching
        /// modes replaces the component instead of reusing it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal b-order-dish-modal");
            builder.AddAttribute(2, "data-flag", "SetDishDiscountDialog");
            builder.AddAttribute(3, CssScope);

            // header
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-modal__title");
            builder.AddAttribute(9, CssScope);
            // One dish shows its name in the title, several show their count, and a null or empty
            // list leaves the title blank.
            if (!Dishes.IsNullOrEmpty())
            {
                if (Dishes.Count == 1)
                {
                    builder.AddMarkupContent(10, "单品打折-");
                    builder.AddContent(11, Dishes[0]?.Item?.ItemName);
                }
                else
                {
                    builder.AddMarkupContent(12, "批量折扣,共");
                    builder.AddContent(13, Dishes.Count);
                    builder.AddMarkupContent(14, "项");
                }
            }
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-modal__close-btn");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(19, CssScope);
            builder.AddMarkupContent(20, "<i class=\"iconfont icon-modal-close\" b-6euakyqcam></i>");
            builder.CloseElement();
            builder.CloseElement();

            // body
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-modal__body");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-modal-form");
            builder.AddAttribute(27, CssScope);
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "m-modal-form__item");
            builder.AddAttribute(30, CssScope);

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-modal-form__label");
            builder.AddAttribute(33, CssScope);
            // Changing the radio value sets promoType through ValueChanged and re-renders,
            // swapping the input, suffix, keypad, presets and reason title.
            builder.OpenComponent<RadioList<int>>(34);
            builder.AddComponentParameter(35, "class", "m-modal-form__bs-radio-list");
            builder.AddComponentParameter(36, "IsButton", true);
            builder.AddComponentParameter(37, "Items", new List<SelectedItem>
            {
                new SelectedItem { Text = "折扣", Value = "1" },
                new SelectedItem { Text = "减免", Value = "2" }
            });
            builder.AddComponentParameter(38, "Value", promoType);
            builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<int>(this, value => promoType = value));
            builder.AddComponentParameter(40, "ValueExpression", (Expression<Func<int>>)(() => promoType));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "m-modal-form__control");
            builder.AddAttribute(44, CssScope);
            // Discount input limited to 0–10; under rule 2 it is read-only and the placeholder
            // says only presets can be chosen.
            if (promoType == 1)
            {
                builder.OpenComponent<DallalinInput>(45);
                builder.AddComponentParameter(46, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-right m-modal-form__dallalin-stepper--input");
                builder.AddComponentParameter(47, "InputType", DallalinInputType.Decimal);
                builder.AddComponentParameter(48, "Max", "10");
                builder.AddComponentParameter(49, "Min", "0");
                builder.AddComponentParameter(50, "Readonly", discountRule == 2);
                builder.AddComponentParameter(51, "PlaceHolder", discountRule == 2 ? "仅可选择折扣" : "");
                builder.AddComponentParameter(52, "Step", "1");
                builder.AddComponentParameter(53, "KeyBoardType", KeyBoardType.Null);
                builder.AddComponentParameter(54, "UseInputEvent", true);
                builder.AddComponentParameter(55, "IsAutoFocus", true);
                builder.AddComponentParameter(56, "Value", discount);
                builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => discount = value));
                builder.AddComponentReferenceCapture(58, component => inputDiscountComp = (DallalinInput)component);
                builder.CloseComponent();
            }
            else
            {
                // Reduction input limited to 0–99999.99, read-only under rule 2; Submit still
                // applies the dish-amount limit.
                builder.OpenComponent<DallalinInput>(59);
                builder.AddComponentParameter(60, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-right m-modal-form__dallalin-stepper--input");
                builder.AddComponentParameter(61, "InputType", DallalinInputType.Decimal);
                builder.AddComponentParameter(62, "Max", "99999.99");
                builder.AddComponentParameter(63, "Min", "0");
                builder.AddComponentParameter(64, "Readonly", reductionRule == 2);
                builder.AddComponentParameter(65, "Step", "1");
                builder.AddComponentParameter(66, "PlaceHolder", reductionRule == 2 ? "仅可选择优惠金额" : "");
                builder.AddComponentParameter(67, "KeyBoardType", KeyBoardType.Null);
                builder.AddComponentParameter(68, "UseInputEvent", true);
                builder.AddComponentParameter(69, "IsAutoFocus", true);
                builder.AddComponentParameter(70, "Value", reduceAmount);
                builder.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string>(this, value => reduceAmount = value));
                builder.AddComponentReferenceCapture(72, component => inputReduceComp = (DallalinInput)component);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "m-modal-form__suffix");
            builder.AddAttribute(76, CssScope);
            // Suffix unit follows the mode: the discount-unit text for discounts, the currency
            // text for reductions.
            if (promoType == 1)
            {
                builder.AddMarkupContent(77, "<div class=\"m-modal-form__suffix-text\" b-6euakyqcam>折</div>");
            }
            else
            {
                builder.AddMarkupContent(78, "<div class=\"m-modal-form__suffix-text\" b-6euakyqcam>元</div>");
            }
            builder.CloseElement();
            builder.CloseElement();

            // && binds tighter than ||, so the keypad is shown when the current mode's rule is not
            // 2.
            if (promoType == 1 && discountRule != 2 || promoType == 2 && reductionRule != 2)
            {
                builder.OpenComponent<NumberKeyboardCompForSystem>(79);
                builder.AddComponentParameter(80, "BeforSendKey", new Func<Task>(OnBeforSendKey));
                builder.CloseComponent();
            }

            // Presets are shown when the current mode's list is non-empty and its rule is not 1;
            // with rule 2 the user can only pick presets, with rule 1 only type.
            if (promoType == 1 && !oftenDiscounts.IsNullOrEmpty() && discountRule != 1
                || promoType == 2 && !oftenReduces.IsNullOrEmpty() && reductionRule != 1)
            {
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "b-order-dish-modal-category");
                builder.AddAttribute(83, CssScope);
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "b-order-dish-modal-category__title");
                builder.AddAttribute(86, CssScope);
                builder.AddContent(87, promoType == 1 ? "常用折扣" : "常用金额");
                builder.CloseElement();
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "b-order-dish-modal-category__content");
                builder.AddAttribute(91, CssScope);
                if (promoType == 1)
                {
                    if (!oftenDiscounts.IsNullOrEmpty())
                    {
                        builder.OpenElement(92, "div");
                        builder.AddAttribute(93, "class", "discount-options");
                        builder.AddAttribute(94, CssScope);
                        // Items in the loop reuse the same sequence numbers each iteration and
                        // carry no key, so the diff matches them by position.
                        foreach (var sd in oftenDiscounts)
                        {
                            builder.OpenElement(95, "div");
                            builder.AddAttribute(96, "class", "discount-options__item");
                            // The foreach variable is fresh on each iteration, so each chip's
                            // lambda sets its own value.
                            builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDiscount(sd)));
                            builder.AddAttribute(98, CssScope);
                            builder.OpenElement(99, "span");
                            builder.AddAttribute(100, CssScope);
                            builder.AddContent(101, sd.ToString("g0"));
                            builder.AddMarkupContent(102, "折");
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                else if (!oftenReduces.IsNullOrEmpty())
                {
                    builder.OpenElement(103, "div");
                    builder.AddAttribute(104, "class", "discount-options");
                    builder.AddAttribute(105, CssScope);
                    // Reduction chips mirror the discount chips but call SetReduceAmount.
                    foreach (var sd in oftenReduces)
                    {
                        builder.OpenElement(106, "div");
                        builder.AddAttribute(107, "class", "discount-options__item");
                        builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetReduceAmount(sd)));
                        builder.AddAttribute(109, CssScope);
                        builder.OpenElement(110, "span");
                        builder.AddAttribute(111, CssScope);
                        builder.AddContent(112, sd.ToString("g0"));
                        builder.AddMarkupContent(113, "元");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "b-order-dish-modal-category");
            builder.AddAttribute(116, CssScope);
            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "b-order-dish-modal-category__title");
            builder.AddAttribute(119, CssScope);
            builder.AddContent(120, promoType == 1 ? "折扣原因" : "减免原因");
            builder.CloseElement();
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "b-order-dish-modal-category__content");
            builder.AddAttribute(124, CssScope);
            // The same reason type, ItemDiscount, is used in both modes; only the section title
            // changes.
            builder.OpenComponent<ReasonSelectComp>(125);
            builder.AddComponentParameter(126, "RType", ReasonTypeEnum.ItemDiscount);
            builder.AddComponentParameter(127, "SelectedReasonText", reasonText);
            builder.AddComponentParameter(128, "SelectedReasonTextChanged", EventCallback.Factory.Create<string>(this, value => reasonText = value));
            // The selected id and text come back through separate callbacks, so they are updated
            // independently.
            builder.AddComponentParameter(129, "SelectedReasonId", reasonId);
            builder.AddComponentParameter(130, "SelectedReasonIdChanged", EventCallback.Factory.Create<long>(this, value => reasonId = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // footer
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "m-modal__footer");
            builder.AddAttribute(134, CssScope);
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(137, CssScope);
            // Close button; the close icon in the header uses the same Close handler.
            builder.OpenElement(138, "button");
            builder.AddAttribute(139, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(141, CssScope);
            builder.AddMarkupContent(142, "关闭");
            builder.CloseElement();
            // Confirm button runs Submit, which validates and raises OnSubmit.
            builder.OpenElement(144, "button");
            builder.AddAttribute(145, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(146, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            builder.AddAttribute(147, CssScope);
            builder.AddMarkupContent(148, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Payload of OnSubmit, carrying the dialog that raised it and the validated parameters.
    /// </summary>
    public class ManualItemDiscountEventArgs
    {
        public SetDishDiscountDialog Sender { get; set; }

        public ManualItemDiscountParamVModel Data { get; set; }

    }
}
