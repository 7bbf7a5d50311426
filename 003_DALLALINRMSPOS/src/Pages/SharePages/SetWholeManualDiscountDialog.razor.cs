/*
 * Lets staff apply a manual discount to a whole order, either as a discount rate (promoType 1) or
 * as a reduction amount (promoType 2), together with a reason. On start it asks the host for the
 * largest discountable amount through GetMaxDiscountPromoAmountFunc, and reads the input rules and
 * preset lists from DataCache's online config. Each typed value goes through DiscountChanged or
 * ReduceAmountChanged. These roll back to the last accepted text when the value is out of range,
 * then call PromoTypeChanged, which asks EstimateConsumptionAmountFunc for a preview of the amount
 * due. Submit checks the reason and range, then raises OnSubmit with a
 * ManualOrderDiscountParamVModel. The markup is built by hand in BuildRenderTree and its helpers.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// Invoke, CanClosed, Close, JSRuntime and AlertDialog are used here without being declared in this
/// class.
/// </summary>
public class SetWholeManualDiscountDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    /// <summary>
    /// Added as an attribute to every element and also written literally inside the markup strings,
    /// so scoped styles match both; changing it means changing those literals too.
    /// </summary>
    private const string CssScope = "b-9jcc2y9jsy";

    /// <summary>
    /// Most branches treat any value other than 1 as amount mode, but CanDiscount requires exactly
    /// 2 for the amount case.
    /// </summary>
    private int promoType = 1;
    /// <summary>
    /// 常用折扣数据
    /// </summary>
    private List<decimal> oftenDiscounts = new List<decimal>();
    /// <summary>
    /// 常用优惠金额
    /// </summary>
    private List<decimal> oftenReduces = new List<decimal>();

    /// <summary>
    /// 预估消费金额
    /// </summary>
    private decimal estimateConsumptionAmount;

    /// <summary>
    /// 最大可优惠金额
    /// </summary>
    private decimal maxDiscountPromoAmount;
    /// <summary>
    /// 强制打折
    /// </summary>
    private bool forceDiscount;

    /// <summary>
    /// 点击事件 , 返回选择的方式
    /// </summary>
	[Parameter]
    public EventCallback<ManualOrderDiscountEventArgs> OnSubmit { get; set; }

    /// <summary>
    /// Both reason fields are bound two-way to ReasonSelectComp in BuildReason and are only read,
    /// never set, by the rest of this class.
    /// </summary>
    private long reasonId = 0;
    private string reasonText;

    /// <summary>
    /// Receives forceDiscount and returns the largest amount that may be discounted; it is called
    /// without a null check, so the host must supply it.
    /// </summary>
    [Parameter]
    public Func<bool, decimal> GetMaxDiscountPromoAmountFunc { get; set; }

    /// <summary>
    /// Receives (forceDiscount, promoType, value), where value is the rate in mode 1 and the amount
    /// in mode 2, and returns the estimated amount due shown in the preview.
    /// </summary>
    [Parameter]
    public Func<bool, int, decimal, decimal> EstimateConsumptionAmountFunc { get; set; }

    /// <summary>
    /// Raw text as typed, kept as strings so partial input such as "8." can be held between
    /// keystrokes.
    /// </summary>
    private string discount;
    private string reduceAmount;
    /// <summary>
    /// Last text that passed validation; the Changed handlers restore it when new input is
    /// rejected.
    /// </summary>
    private string lastSetDiscount = string.Empty;
    private string lastSetReduce = string.Empty;
    //打折规则
    private int discountRule;


    //优惠规则
    private int reductionRule;
    
    /// <summary>
    /// Captured during rendering so OnBeforSendKey can move focus; they stay null until the
    /// matching input has been rendered.
    /// </summary>
    private DallalinInput inputDiscountComp;
    private DallalinInput inputReduceComp;

    /// <summary>
    /// Checks only that a value and a reason are present and that the maximum is positive, not that
    /// the value is in range; Submit does the range checks. It decides whether the confirm button
    /// is enabled.
    /// </summary>
    private bool CanDiscount
    {
        get
        {
            if (maxDiscountPromoAmount > 0 && !reasonText.IsNullOrWhiteSpace())
            {
                if (promoType == 1 && !discount.IsNullOrWhiteSpace())
                {
                    return true;
                }
                else if (promoType == 2 && !reduceAmount.IsNullOrWhiteSpace())
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// forceDiscount is still false here, so the first maximum is the one that excludes
    /// non-discountable items.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        maxDiscountPromoAmount = GetMaxDiscountPromoAmountFunc(forceDiscount);
        await base.OnInitializedAsync();
        discountRule = DataCache.Instance.OnlineConfig.EntireOrderDiscount;
        reductionRule = DataCache.Instance.OnlineConfig.EntireOrderReduction;
        // Any rule outside 1 to 3 falls back to 3; for example a configured 5 becomes 3. Rendering
        // treats 2 as presets only (read-only input, no keypad) and 1 as typing only (no presets).
        if (discountRule is < 1 or > 3)
        {
            discountRule = 3;
        }

        if (reductionRule is < 1 or > 3)
        {
            reductionRule = 3;
        }

        // Either config list may be null, so each is replaced with an empty list before filtering.
        oftenDiscounts = DataCache.Instance.OnlineConfig.EntireOrderDiscountFixedValue;
        oftenReduces = DataCache.Instance.OnlineConfig.EntireOrderReductionFixedValue;
        if (oftenDiscounts == null)
        {
            oftenDiscounts = new List<decimal>();
        }

        if (oftenReduces == null)
        {
            oftenReduces = new List<decimal>();
        }

        // Discount presets keep only values in (0, 10], drop duplicates and keep at most the first
        // 50. For example [8, 8, 12, 0, 9.5] becomes [8, 9.5]. Reduction presets keep any positive
        // value.
        oftenDiscounts = oftenDiscounts.Where(t => t > 0 && t <= 10).Distinct().Take(50).ToList();
        oftenReduces = oftenReduces.Where(t => t > 0).Distinct().Take(50).ToList();
    }

    /// <summary>
    /// Runs after ValueChanged has already written the new text into discount, so a rejected value
    /// is replaced here and the input shows the restored text on the next render.
    /// </summary>
    private void DiscountChanged()
    {
        if (discount.IsNullOrWhiteSpace())
        {
            estimateConsumptionAmount = 0;
            return;
        }

        // Trimming a trailing dot lets "8." parse as 8 while the user is still typing the
        // decimals.
        var d = discount.TrimEnd('.').ToDecimal();

        // Accepts values from 0 to 9.99 with at most 4 characters. "9.55" (length 4) is kept,
        // while "9.555" (length 5) or "12" (value 12) roll back to lastSetDiscount.
        if (d is < 0 or > (decimal)9.99 || discount.Length > 4)
        {
            //不允许输入超过内容时，回退到上次设置的值
            discount = lastSetDiscount;
        }
        else
        {
            //记录上次设置的内容
            lastSetDiscount = discount;
        }

        // Runs whether or not the value was accepted, so the preview always matches the text that
        // now stands.
        PromoTypeChanged();
    }
    
    /// <summary>
    /// Both texts are kept when the tab changes, so switching back restores the earlier entry; the
    /// estimate is recomputed for the newly active mode only.
    /// </summary>
    private async Task ChangePromoType(int type)
    {
        if(promoType == type){
            return;
        }
        promoType = type;
        PromoTypeChanged();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Passed to the number keyboard as BeforSendKey. When the JS function isTextFoucs returns
    /// false, focus moves to the input of the active mode; the body runs inside Invoke.
    /// </summary>
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isFocus)
            {
                if (promoType == 1)
                {
                    if (inputDiscountComp != null)
                        await inputDiscountComp.FocusAsync();
                }
                else
                {
                    if (inputReduceComp != null)
                        await inputReduceComp.FocusAsync();
                }
            }
        });

    }

    /// <summary>
    /// 设置折扣为
    /// </summary>
    /// <param name="dis"></param>
    private void SetDiscount(decimal dis)
    {
        // A preset bypasses DiscountChanged, so the length and range checks are skipped; recording
        // it in lastSetDiscount makes it the rollback target for later bad keystrokes.
        discount = dis.ToString("g0");
        lastSetDiscount = discount;
        PromoTypeChanged();
    }

    /// <summary>
    /// 设置减免金额为
    /// </summary>
    /// <param name="reduceAmount"></param>
    private void SetReduceAmount(decimal reduceAmount)
    {
        // Setting a preset bypasses ReduceAmountChanged, so the value is not range-checked; the
        // estimate is refreshed at once.
        this.reduceAmount = reduceAmount.ToStr();
        // Recording the preset as lastSetReduce makes a later rejected keystroke fall back to it.
        lastSetReduce = this.reduceAmount;
        PromoTypeChanged();
    }

    /// <summary>
    /// Same rollback pattern as DiscountChanged, but the text is parsed without trimming a trailing
    /// dot.
    /// </summary>
    private void ReduceAmountChanged()
    {
        if (reduceAmount.IsNullOrWhiteSpace())
        {
            estimateConsumptionAmount = 0;
            return;
        }

        var s = reduceAmount.ToDecimal();
        // Accepted range is [0.0001, maxDiscountPromoAmount]. With a maximum of 120, typing "150"
        // or "0" restores the last accepted text.
        if (s < (decimal)0.0001 || s > maxDiscountPromoAmount)
        {
            reduceAmount = lastSetReduce;
        }
        else
        {
            lastSetReduce = reduceAmount;
        }

        PromoTypeChanged();
    }

    /// <summary>
    /// Despite its name, this recomputes the preview from the active mode's text and ignores the
    /// other mode. It is called after every input, preset, tab or switch change. A result of 0
    /// hides the preview row.
    /// </summary>
    private void PromoTypeChanged()
    {
        if (promoType == 1)
        {
            if (!discount.IsNullOrWhiteSpace())
            {
                estimateConsumptionAmount = EstimateConsumptionAmountFunc(forceDiscount, promoType, discount.ToDecimal());
            }
            else
            {
                estimateConsumptionAmount = 0;
            }
        }
        else
        {
            if (!reduceAmount.IsNullOrWhiteSpace())
            {
                estimateConsumptionAmount = EstimateConsumptionAmountFunc(forceDiscount, promoType, reduceAmount.ToDecimal());
            }
            else
            {
                estimateConsumptionAmount = 0;
            }
        }
    }

    private void ForceDiscountChanged()
    {
        // The maximum depends on forceDiscount, so it is asked for again. Text already entered is
        // not checked against the new maximum here; Submit's range check applies it.
        maxDiscountPromoAmount = GetMaxDiscountPromoAmountFunc(forceDiscount);
        PromoTypeChanged();
    }

    /// <summary>
    /// The reason is checked before the amount, so staff see the missing reason first. Range
    /// failures throw MessageException, which is left for Invoke to handle. The dialog closes only
    /// after CanClosed is set on a submit that did not throw.
    /// </summary>
    public override Task Submit()
    {
        return Invoke(async () =>
        {
            if (reasonText.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请填写原因");
                CanClosed = true;
                return;
            }

            // Parsed from the stored text again rather than trusting the Changed handlers, since
            // presets skip those checks.
            decimal discountOrAmount = 0;
            if (promoType == 1)
            {
                discountOrAmount = discount.ToDecimal();
                // The rate must lie strictly between 0 and 10: 9.99 passes and 10 throws.
                if (discountOrAmount is <= 0 or >= 10)
                    throw new MessageException("折扣范围在0到10之间");
            }
            else
            {
                discountOrAmount = reduceAmount.ToDecimal();
                // The amount must lie in (0, max]; it may equal the maximum, unlike the rate,
                // which may not reach 10.
                if (discountOrAmount <= 0 || discountOrAmount > maxDiscountPromoAmount)
                    throw new MessageException($"减免金额必需大于0并且小于{maxDiscountPromoAmount}");
            }

            // Checks the reason with the same reason type that BuildReason passes to
            // ReasonSelectComp.
            LocalBusiness.CheckIsEmptyReason(reasonText, ReasonTypeEnum.OrderKeepMaleCut);
            // promoType 1 maps to IsFixRate and any other value to IsReduceAmount;
            // DiscountOrAmount carries the rate or the amount to match.
            ManualOrderDiscountParamVModel orderDiscountParamVModel = new ManualOrderDiscountParamVModel()
            {
                Type = promoType == 1 ? ManualOrderDiscountParamVModel.DiscountType.IsFixRate : ManualOrderDiscountParamVModel.DiscountType.IsReduceAmount,
                IsForce = forceDiscount,
                ReasonId = reasonId,
                ReasonName = reasonText,
                DiscountOrAmount = discountOrAmount
            };
            // The caller applies the discount. If it throws, CanClosed is not set and the dialog
            // stays open.
            await OnSubmit.InvokeAsync(new ManualOrderDiscountEventArgs
            {
                Sender = this,
                Data = orderDiscountParamVModel
            });
            CanClosed = true;
        });
    }

    /// <summary>
    /// The sequence numbers are fixed constants that rise in source order across the helpers
    /// (header 4 to 12, body 14 to 165, footer 167 to 199), so Blazor's diff can match elements
    /// between renders. New elements need new unique numbers in the same order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal set-whole-manual-discount");
        builder.AddAttribute(2, "data-flag", "SetWholeManualDiscountDialog");
        builder.AddAttribute(3, CssScope);
        BuildHeader(builder);
        // These whitespace markup nodes only reproduce spacing between sections and carry their
        // own sequence numbers.
        builder.AddMarkupContent(13, "\r\n    ");
        BuildBody(builder);
        builder.AddMarkupContent(166, "\r\n    ");
        BuildFooter(builder);
        builder.CloseElement();
    }

    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-9jcc2y9jsy>\r\n            整单手动打折\r\n        </div>\r\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // The close icon calls Close directly, so nothing is submitted and OnSubmit is not raised.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-9jcc2y9jsy></i>");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body set-whole-manual-discount__body");
        builder.AddAttribute(16, CssScope);

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "main-content");
        builder.AddAttribute(19, CssScope);

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "main-content__left");
        builder.AddAttribute(22, CssScope);

        //切换折扣/减免
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "tabs");
        builder.AddAttribute(25, CssScope);
        builder.OpenElement(26, "div");
        // The active tab gets the selected class, computed from promoType on every render.
        builder.AddAttribute(27, "class", "tabs__item " + (promoType == 1 ? "selected" : ""));
        // Tab clicks go through ChangePromoType, so the preview is refreshed for the new mode
        // before re-rendering.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ChangePromoType(1))));
        builder.AddAttribute(29, CssScope);
        builder.AddMarkupContent(30, "折扣");
        builder.CloseElement();
        builder.AddMarkupContent(31, "\r\n                    ");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "tabs__item " + (promoType == 2 ? "selected" : ""));
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ChangePromoType(2))));
        builder.AddAttribute(35, CssScope);
        builder.AddMarkupContent(36, "减免");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\r\n\r\n                ");

        //输入框
        builder.OpenElement(38, "div");
        // The container gets the readonly class whenever discountRule is 2.
        builder.AddAttribute(39, "class", "fill " + (discountRule == 2 ? "readonly" : ""));
        builder.AddAttribute(40, CssScope);
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "fill__content");
        builder.AddAttribute(43, CssScope);
        // Only the active mode's input is rendered, and the two branches use separate sequence
        // ranges (44 to 59 and 60 to 74). Switching tabs therefore creates a new component, and
        // IsAutoFocus applies to it.
        if (promoType == 1)
        {
            builder.OpenComponent<DallalinInput>(44);
            builder.AddComponentParameter(45, "Class", "fill__dallalin-stepper");
            builder.AddComponentParameter(46, "InputType", DallalinInput.DallalinInputType.Decimal);
            builder.AddComponentParameter(47, "MaxLength", 3);
            builder.AddComponentParameter(48, "Max", "10");
            builder.AddComponentParameter(49, "Min", "0");
            builder.AddComponentParameter(50, "Readonly", discountRule == 2);
            builder.AddComponentParameter(51, "PlaceHolder", discountRule == 2 ? "仅可选择折扣" : "");
            builder.AddComponentParameter(52, "Step", "1");
            builder.AddComponentParameter(53, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(54, "UseInputEvent", true);
            builder.AddComponentParameter(55, "IsAutoFocus", true);
            builder.AddComponentParameter(56, "ShowClear", true);
            builder.AddComponentParameter(57, "Value", discount);
            // The text is written first; DiscountChanged may then overwrite it with
            // lastSetDiscount, and the restored value flows back through the Value parameter.
            builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value =>
            {
                discount = value;
                DiscountChanged();
            })));
            builder.AddComponentReferenceCapture(59, value => inputDiscountComp = (DallalinInput)value);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<DallalinInput>(60);
            builder.AddComponentParameter(61, "Class", "fill__dallalin-stepper");
            builder.AddComponentParameter(62, "InputType", DallalinInput.DallalinInputType.Decimal);
            // The reduction input's Max follows the current maximum, which changes when the force
            // switch is toggled.
            builder.AddComponentParameter(63, "Max", maxDiscountPromoAmount.ToString());
            builder.AddComponentParameter(64, "Min", "0");
            builder.AddComponentParameter(65, "PlaceHolder", reductionRule == 2 ? "仅可选择优惠金额" : "");
            builder.AddComponentParameter(66, "Readonly", reductionRule == 2);
            builder.AddComponentParameter(67, "Step", "1");
            builder.AddComponentParameter(68, "KeyBoardType", KeyBoardType.Null);
            builder.AddComponentParameter(69, "UseInputEvent", true);
            builder.AddComponentParameter(70, "IsAutoFocus", true);
            builder.AddComponentParameter(71, "ShowClear", true);
            builder.AddComponentParameter(72, "Value", reduceAmount);
            builder.AddComponentParameter(73, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value =>
            {
                reduceAmount = value;
                ReduceAmountChanged();
            })));
            builder.AddComponentReferenceCapture(74, value => inputReduceComp = (DallalinInput)value);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(75, "\r\n\r\n                    ");
        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "fill__suffix");
        builder.AddAttribute(78, CssScope);
        if (promoType == 1)
        {
            builder.AddMarkupContent(79, "<span b-9jcc2y9jsy>折</span>");
        }
        else
        {
            builder.AddMarkupContent(80, "<span b-9jcc2y9jsy>元</span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(81, "\r\n\r\n                ");

        //可优惠金额与预估应收
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "discount-info");
        builder.AddAttribute(84, CssScope);
        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "discount-info__item");
        builder.AddAttribute(87, CssScope);
        builder.OpenElement(88, "label");
        builder.AddAttribute(89, CssScope);
        builder.AddContent(90, "可" + (promoType == 1 ? "折扣" : "减免") + "金额：");
        builder.CloseElement();
        builder.AddMarkupContent(91, "\r\n                        ");
        builder.OpenElement(92, "span");
        builder.AddAttribute(93, CssScope);
        // The maximum is shown in both modes. When it is 0, the note below appears and the footer
        // disables the confirm button.
        builder.AddContent(94, $"¥{maxDiscountPromoAmount}");
        builder.CloseElement();
        if (maxDiscountPromoAmount == 0)
        {
            builder.AddMarkupContent(95, "<spap b-9jcc2y9jsy>(当前所有菜品都不允许折扣)</spap>");
        }
        builder.CloseElement();
        // The preview row appears only for a positive estimate, so empty input or an estimate of 0
        // hides it.
        if (estimateConsumptionAmount > 0)
        {
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "discount-info__item");
            builder.AddAttribute(98, CssScope);
            builder.OpenElement(99, "label");
            builder.AddAttribute(100, CssScope);
            builder.AddContent(101, (promoType == 1 ? "折扣后" : "减免后") + "预估应收：");
            builder.CloseElement();
            builder.AddMarkupContent(102, "\r\n                            ");
            builder.OpenElement(103, "span");
            builder.AddAttribute(104, "class", "discount-info__value--highlight");
            builder.AddAttribute(105, CssScope);
            builder.AddContent(106, "¥" + estimateConsumptionAmount.ToString("g0"));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        //数字键盘
        if (promoType == 1 && discountRule != 2 || promoType == 2 && reductionRule != 2)
        {
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "main-content__right");
            builder.AddAttribute(109, CssScope);
            builder.OpenComponent<NumberKeyboardCompForSystem>(110);
            // The keypad calls OnBeforSendKey before each key so an input has focus to receive it.
            builder.AddComponentParameter(111, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        BuildOftenOptions(builder);
        BuildReason(builder);

        builder.CloseElement();
    }

    /// <summary>
    /// Presets show for the active mode only when it has presets and its rule is not 1; rules 2 and
    /// 3 both show them.
    /// </summary>
    private void BuildOftenOptions(RenderTreeBuilder builder)
    {
        var showOftenDiscounts = promoType == 1 && !oftenDiscounts.IsNullOrEmpty() && discountRule != 1;
        var showOftenReduces = promoType == 2 && !oftenReduces.IsNullOrEmpty() && reductionRule != 1;
        if (!showOftenDiscounts && !showOftenReduces)
        {
            return;
        }

        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "class", "b-order-dish-modal-category");
        builder.AddAttribute(114, CssScope);
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "class", "b-order-dish-modal-category__title");
        builder.AddAttribute(117, CssScope);
        builder.AddContent(118, promoType == 1 ? "常用折扣" : "常用金额");
        builder.CloseElement();
        builder.AddMarkupContent(119, "\r\n                ");
        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "b-order-dish-modal-category__content");
        builder.AddAttribute(122, CssScope);
        if (promoType == 1)
        {
            if (!oftenDiscounts.IsNullOrEmpty())
            {
                builder.OpenElement(123, "div");
                builder.AddAttribute(124, "class", "discount-options");
                builder.AddAttribute(125, CssScope);
                foreach (var sd in oftenDiscounts)
                {
                    builder.OpenElement(126, "div");
                    builder.AddAttribute(127, "class", "discount-options__item");
                    // Each loop pass has its own sd, so every button's closure sets its own preset
                    // through SetDiscount.
                    builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => SetDiscount(sd))));
                    builder.AddAttribute(129, CssScope);
                    builder.OpenElement(130, "span");
                    builder.AddAttribute(131, CssScope);
                    builder.AddContent(132, sd.ToString("g0"));
                    builder.AddMarkupContent(133, "折");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        else if (!oftenReduces.IsNullOrEmpty())
        {
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "discount-options");
            builder.AddAttribute(136, CssScope);
            foreach (var sd in oftenReduces)
            {
                builder.OpenElement(137, "div");
                builder.AddAttribute(138, "class", "discount-options__item");
                // Reduction presets go through SetReduceAmount, which skips the max check; Submit
                // still rejects a preset above the maximum.
                builder.AddAttribute(139, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => SetReduceAmount(sd))));
                builder.AddAttribute(140, CssScope);
                builder.OpenElement(141, "span");
                builder.AddAttribute(142, CssScope);
                builder.AddMarkupContent(143, "￥");
                builder.AddContent(144, sd.ToString("g0"));
                builder.AddMarkupContent(145, "元");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The reason type is fixed, and only the title text changes with the mode. Picking a reason
    /// updates reasonText and reasonId through their Changed callbacks, which in turn feeds
    /// CanDiscount.
    /// </summary>
    private void BuildReason(RenderTreeBuilder builder)
    {
        builder.OpenElement(146, "div");
        builder.AddAttribute(147, "class", "b-order-dish-modal-category");
        builder.AddAttribute(148, CssScope);
        builder.OpenElement(149, "div");
        builder.AddAttribute(150, "class", "b-order-dish-modal-category__title");
        builder.AddAttribute(151, CssScope);
        builder.AddContent(152, promoType == 1 ? "折扣原因" : "减免原因");
        builder.CloseElement();
        builder.AddMarkupContent(153, "\r\n            ");
        builder.OpenElement(154, "div");
        builder.AddAttribute(155, "class", "b-order-dish-modal-category__content");
        builder.AddAttribute(156, CssScope);
        builder.OpenElement(157, "div");
        builder.AddAttribute(158, "class", "reason-fill-comnpo");
        builder.AddAttribute(159, CssScope);
        builder.OpenComponent<ReasonSelectComp>(160);
        builder.AddComponentParameter(161, "RType", ReasonTypeEnum.OrderKeepMaleCut);
        builder.AddComponentParameter(162, "SelectedReasonText", reasonText);
        builder.AddComponentParameter(163, "SelectedReasonTextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => reasonText = value)));
        builder.AddComponentParameter(164, "SelectedReasonId", reasonId);
        builder.AddComponentParameter(165, "SelectedReasonIdChanged", EventCallback.Factory.Create<long>(this, new Action<long>(value => reasonId = value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "class", "m-modal__footer");
        builder.AddAttribute(169, CssScope);

        //不打折项参与优惠
        builder.OpenElement(170, "div");
        builder.AddAttribute(171, "class", "b-order-dish-modal-bs-switch");
        builder.AddAttribute(172, "style", "margin-bottom: 0.5rem;");
        builder.AddAttribute(173, CssScope);
        builder.AddMarkupContent(174, "<label class=\"b-order-dish-modal-bs-switch__label\" b-9jcc2y9jsy>不打折项参与优惠</label>\r\n            ");
        builder.OpenComponent<Switch>(175);
        builder.AddComponentParameter(176, "Value", forceDiscount);
        // Toggling sets forceDiscount first so ForceDiscountChanged asks for the maximum under the
        // new setting, then refreshes the preview.
        builder.AddComponentParameter(177, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value =>
        {
            forceDiscount = value;
            ForceDiscountChanged();
        })));
        // ValueExpression points the Switch at the bound field alongside Value and ValueChanged.
        builder.AddComponentParameter(178, "ValueExpression", (Expression<Func<bool>>)(() => forceDiscount));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(179, "\r\n        ");

        //按钮
        builder.OpenElement(180, "div");
        builder.AddAttribute(181, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(182, CssScope);
        builder.OpenElement(183, "button");
        builder.AddAttribute(184, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(186, CssScope);
        builder.AddMarkupContent(187, "取消");
        builder.CloseElement();
        // With a maximum of 0, the confirm button is always disabled and its label says there is
        // nothing to discount. Both branches still wire OnClick to Submit.
        if (maxDiscountPromoAmount == 0)
        {
            builder.OpenComponent<BootstrapBlazor.Components.Button>(188);
            builder.AddComponentParameter(189, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddComponentParameter(190, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            builder.AddComponentParameter(191, "IsDisabled", true);
            builder.AddComponentParameter(192, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(193, promoType == 1 ? "无可折扣金额" : "无可减免金额");
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<BootstrapBlazor.Components.Button>(194);
            builder.AddComponentParameter(195, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddComponentParameter(196, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            // CanDiscount is evaluated on each render, so the button's enabled state follows every
            // input, reason or switch change.
            builder.AddComponentParameter(197, "IsDisabled", !CanDiscount);
            builder.AddComponentParameter(198, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(199, "确定");
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
