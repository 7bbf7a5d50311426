/*
 * Runs a point-of-sale dialog that takes a group-buy coupon code from a scanner, the on-screen
 * keypad or typing, and turns it into an ordered dish. Submit first settles on a coupon payment:
 * either the tile the user picked, or one inferred from the code's prefix or format. It then asks
 * ThirdCouponApi.CouponPrepare for the coupon's template and accepts only a fixed-price coupon
 * bound to exactly one dish that is on sale and not weighed. An accepted coupon opens
 * UseThirdCouponPayDialog, and a non-null result from it closes this dialog with a
 * ThirdCouponPayOrderDishDialogResult. The isSubmited flag and the locker semaphore keep one
 * submission in flight, and isDisabledEnter stops Enter from submitting while a scan is handled.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ResponseModel;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// Dialog typed on ThirdCouponPayOrderDishDialogResult; it closes with a value only after a
    /// redemption returns a result, while the header icon and the cancel button call the
    /// parameterless Close.
    /// </summary>
    public class ThirdCouponPayOrderDishDialog : BaseDialog<ThirdCouponPayOrderDishDialogResult>
    {
        /// <summary>
        /// Scope attribute added to every element so the scoped styles apply; the same value also
        /// appears inline in the markup strings, so both must change together.
        /// </summary>
        private const string CssScope = "b-b6zu2behni";

        /// <summary>
        /// Coupon payment methods shown as tiles and searched by PaymentPatternType during
        /// auto-detection; filled in OnInitializedAsync from DataCache.
        /// </summary>
        private List<BiPaymentPatternInfo> payments = new List<BiPaymentPatternInfo>();

        [Parameter]
        public ConsumptionLogic Settle { get; set; }
        [Parameter]
        public Func<long, long, BusinessLogicCommon.Models.DishPriceModel> DishIsSaleFunc { get; set; }

        /// <summary>
        /// Together with the OnScanReceive override, routes scanner input into OnScanInput; with
        /// RegisterEnterShortcutKey false, Enter is handled by the input box's OnEnterAsync
        /// callback.
        /// </summary>
        protected override bool HandleScanReceive => true;
        protected override bool RegisterEnterShortcutKey => false;

        protected override async Task OnInitializedAsync()
        {
            await Invoke(() =>
            {
                // Loaded before base initialization so the tiles can render from this list.
                payments = DataCache.Instance.GetCheckoutGroupCouponPayments();
                return Task.CompletedTask;
            });
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Two-way bound to the text input through Value and ValueChanged; OnEnter submits it, and
        /// Submit clears it when a different code is scanned.
        /// </summary>
        private string couponCode;

        /// <summary>
        /// Null means auto-detect; any other value makes Submit use that payment as is, without
        /// inspecting or stripping the code's prefix.
        /// </summary>
        private Task OnPayClick(BiPaymentPatternInfo pay)
        {
            selectPayment = pay;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Set by the render tree's reference capture; OnBeforSendKey uses it to refocus the input.
        /// </summary>
        DallalinInput inputComp;

        private BiPaymentPatternInfo selectPayment;

        /// <summary>
        /// Runs before the on-screen keypad sends a key: asks the page script whether a text field
        /// has focus and, if none does, focuses the coupon input so the key lands there.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");

                if (!isFocus)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            await OnScanInput(scanValue);
        }

        /// <summary>
        /// Shared by the input's Enter key and the 验券 button; ignored while OnScanInput is running.
        /// </summary>
        private async Task OnEnter()
        {
            if (isDisabledEnter)
            {
                return;
            }
            await Submit(couponCode);
        }

        /// <summary>
        /// True only while OnScanInput runs; its finally block resets it even when the value is
        /// dropped or Submit throws.
        /// </summary>
        private bool isDisabledEnter;

        /// <summary>
        /// Silently drops blank values and those under five characters, where Submit would show an
        /// error; longer values go straight to Submit without passing through couponCode.
        /// </summary>
        private async Task OnScanInput(string value)
        {
            try
            {
                isDisabledEnter = true;
                if (value.IsNullOrWhiteSpace())
                {
                    return;
                }
                if (value.Length < 5)
                {
                    return;
                }
                await Submit(value);
            }
            finally
            {
                isDisabledEnter = false;
            }
        }
        /// <summary>
        /// isSubmited turns away a call that starts while another is pending, and locker serialises
        /// the body; the last callback handed to Invoke clears the flag and releases the lock.
        /// </summary>
        bool isSubmited;
        private SemaphoreSlim locker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Each failed check shows a message and returns without closing this dialog, so the user
        /// can try another code.
        /// </summary>
        public async Task Submit(string code)
        {
            if (isSubmited)
            {
                return;
            }
            isSubmited = true;

            await Invoke(async () =>
            {
                await locker.WaitAsync();

                // After the short wait the flag is checked again; if it has been cleared
                // meanwhile, the call returns without doing anything.
                await Task.Delay(50);

                if (!isSubmited)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(code))
                {
                    await AlertDialog.ShowErrorMessage("请输入或扫券码！");
                    return;
                }

                // Spaces are removed before the length check, so "12 34" counts as 4 characters
                // and is rejected.
                code = code.Replace(" ", "");
                if (code.Length < 5)
                {
                    await AlertDialog.ShowErrorMessage("无法识别的券码");
                    return;
                }
                // Only the first three characters are tested for the numeric case, so a code such
                // as "123abc9" still selects the numeric-format payment.
                var first3 = code.Substring(0, 3);
                BiPaymentPatternInfo currentPay = null;
                // Auto-detection checks in order: link prefix, "ELE|" prefix, a "p:" marker
                // anywhere, then a numeric start. The first match wins, and a match whose payment
                // is absent from payments leaves currentPay null and shows the
                // unrecognised-platform error.
                if (selectPayment == null)
                {
                    //抖音
                    if (code.StartsWith("https://v.douyin.com", StringComparison.OrdinalIgnoreCase))
                    {
                        currentPay = payments.FirstOrDefault(x => x.PaymentPatternType == (int)PaymentPatternType.Douyin);
                    }
                    //电子小票
                    else if (code.StartsWith("ELE|", StringComparison.OrdinalIgnoreCase))
                    {
                        currentPay = payments.FirstOrDefault(x => x.PaymentPatternType == (int)PaymentPatternType.DianZiXiaoPiao);
                        // The prefix is removed case-insensitively so only the bare code is sent,
                        // e.g. "ele|A1B2C3" becomes "A1B2C3".
                        code = code.Replace("ELE|", "", StringComparison.OrdinalIgnoreCase);
                    }
                    //大众点评
                    else if (code.Contains("p:", StringComparison.OrdinalIgnoreCase))
                    {
                        // The code is taken from after the marker with semicolons dropped:
                        // "p:027105285618;" splits into "" and "027105285618;", giving
                        // "027105285618".
                        currentPay = payments.FirstOrDefault(x => x.PaymentPatternType == (int)PaymentPatternType.DaZhongDianPin);
                        //p:027105285618;
                        code = code.Split(new[] { "p:", "P:" }, StringSplitOptions.None)[1].Replace(";", "");
                    }
                    else if (CommonUtil.IsNumber(first3))
                    {
                        currentPay = payments.FirstOrDefault(x => x.PaymentPatternType == (int)PaymentPatternType.MeiTuan);
                    }

                    if (currentPay == null)
                    {
                        await AlertDialog.ShowErrorMessage("未能识别到团购平台");
                        return;
                    }
                }
                else
                {
                    currentPay = selectPayment;
                }

                if (currentPay == null)
                {
                    await AlertDialog.ShowErrorMessage("请选择团购平台");
                    return;
                }

                // A scanned code that differs from the typed text empties the input box; typing
                // and pressing Enter passes couponCode itself, so the box keeps its text.
                if (couponCode!=code && !couponCode.IsNullOrWhiteSpace())
                {
                    couponCode = string.Empty;
                    StateHasChanged();
                }

                // Platform type and display name come from the chosen payment and are reused in
                // the API request, the next dialog's parameters and the result.
                var platformType=DataCache.Instance.GetGroupPlatformTypeByPayment(currentPay);
                var platformTypeName = DataCache.Instance.GetGroupPlatformTypeNameByPayment(currentPay);


                ThirdCouponPrepareResponseModel response = null;
                bool isOk = false;
                // isOk is set only after CouponPrepare returns, so it stays false if the lambda
                // does not reach its end, and the method then returns without a further message.
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    ThirdCouponApi api = new ThirdCouponApi();
                    var rep = await api.CouponPrepare(new ThirdCouponPrepareRequestModel
                    {
                        CouponCode = code,
                        ThirdPlatformType=platformType
                    });
                    response = rep;
                    isOk = true;
                }, "正在查询券信息...", showLoadingTimer: 200);

                if (!isOk)
                {
                    return;
                }

                if (response == null)
                {
                    await AlertDialog.ShowErrorMessage("无法获取到券信息");
                    return;
                }

                if (response.ThirdCouponTemplateVModel == null)
                {
                    await AlertDialog.ShowErrorMessage("未找到券的使用规则");
                    return;
                }

                //现金券无法核销点单

                if (response.ThirdCouponTemplateVModel.ThirdCouponType == (int)ThirdCouponTypeEnum.CashCoupon)
                {
                    await AlertDialog.ShowErrorMessage("代金券无法核销点单，请在结账界面核销！");
                    return;
                }

                //点指定菜

                if(response.ThirdCouponTemplateVModel.BasicConfig.DeductionRule != (int)ThirdCouponDeductionRuleEnum.FixPrice || 
                    response.ThirdCouponTemplateVModel.ScopeConfig.ItemScopeType != (int)ThirdCouponItemScopeTypeEnum.Fixed||
                    response.ThirdCouponTemplateVModel.DishMapInfos.Count != 1
                    )
                {
                    // Reached unless all three hold: fixed-price deduction, fixed item scope and
                    // exactly one mapped dish; a fixed-price coupon mapped to two dishes is
                    // rejected here.
                    await AlertDialog.ShowErrorMessage("未指定菜品的菜品券无法核销点单，请在结账界面核销！");
                    return;
                }

                var dish = response.ThirdCouponTemplateVModel.DishMapInfos.FirstOrDefault();

                var dishPrice = DishIsSaleFunc.Invoke(dish.DataId, dish.SpecId);

                if (dishPrice == null)
                {
                    await AlertDialog.ShowConfirm("该券使用的菜品未销售，请选择其他券！", "操作提示", false, true, Size.Small, "确认", "取消");
                    return;
                }


                // IsConfirmWeight equal to 1 marks a weighed dish, which is refused.
                if (dishPrice.Dish.IsConfirmWeight == 1)
                {
                    await AlertDialog.ShowConfirm("该券使用的菜品为称重菜，不支持使用！", "操作提示", false, true, Size.Small, "确认", "取消");
                    return;
                }
                // Keeps only the coupon's spec, so the next dialog sees a single spec; this edits
                // the object DishIsSaleFunc returned.
                dishPrice.Specs.RemoveAll(t => t.SpecId != dish.SpecId);

                // Passes IsOrderDish as true together with the trimmed dish; parameter names come
                // from nameof so a renamed property stays in step.
                DALLALIN.RMS.POS.Components.DialogCompOption option = new DialogCompOption()
                {
                    Title = "使用团券购扣",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>
                        {
                            { nameof(UseThirdCouponPayDialog.Settle), Settle },
                            { nameof(UseThirdCouponPayDialog.Coupon), response },
                            { nameof(UseThirdCouponPayDialog.CurrentPay), currentPay },
                            { nameof(UseThirdCouponPayDialog.PlatformType), platformType },
                            { nameof(UseThirdCouponPayDialog.PlatformTypeName), platformTypeName },
                            { nameof(UseThirdCouponPayDialog.IsOrderDish),true },
                            { nameof(UseThirdCouponPayDialog.Dish), dishPrice }
                        }
                };

                var redeemResult = await AlertDialog.ShowDialog<UseThirdCouponPayDialog, UseThirdCouponPayDialogResult>(option);
                // A null result leaves this dialog open for another code; a non-null one closes it
                // with the cleaned code, which may differ from what was typed or scanned after
                // space and prefix stripping.
                if (redeemResult != null)
                {
                    await Close(new ThirdCouponPayOrderDishDialogResult
                    {
                        PayCouponResult=redeemResult.PayCouponResult,
                        PrepareResponseModel=response,
                        CouponCode=code,
                        PlatformType =platformType,
                        Payment=currentPay
                    });
                }

            }, null, async () =>
            {
                // Clearing isSubmited lets the next Enter or scan submit again, and releasing
                // locker lets a waiting call proceed.
                isSubmited = false;
                locker.Release();
            }
            );
        }

        /// <summary>
        /// Sequence numbers stay fixed per source position as Blazor's diffing expects; the loop
        /// reuses 25 to 36 for every payment tile.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-keyboard-modal third-coupon-pay-order-dish-modal");
            builder.AddAttribute(2, "data-flag", "ThirdCouponPayOrderDishDialog");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-b6zu2behni>团购验券点单</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-b6zu2behni></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body");
            builder.AddAttribute(15, CssScope);

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "payments");
            builder.AddAttribute(18, CssScope);

            builder.OpenElement(19, "div");
            // The auto-detect tile is highlighted when selectPayment is null, and clicking it
            // resets the selection to null.
            builder.AddAttribute(20, "class", "payments__item " + (selectPayment == null ? "selected" : ""));
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPayClick(null)));
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, "<div class=\"payments__icon payments__icon--frontend-auto\" b-b6zu2behni></div>");
            builder.AddMarkupContent(24, "<div class=\"payments__name\" b-b6zu2behni>自动识别</div>");
            builder.CloseElement();

            foreach (var pay in payments)
            {
                var isSelected = selectPayment?.Id == pay.Id;
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "payments__item " + (isSelected ? "selected" : ""));
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPayClick(pay)));
                builder.AddAttribute(28, CssScope);
                // The 未开通 tag appears when ExtraVm is null or GroupCouponIsBind is false; such a
                // tile can still be selected.
                if (!(pay.ExtraVm?.GroupCouponIsBind ?? false))
                {
                    builder.AddMarkupContent(29, "<span class=\"payments__tag\" b-b6zu2behni>未开通</span>");
                }
                builder.OpenElement(30, "div");
                // The icon class suffix is the numeric PaymentPatternType, so each payment type
                // needs a matching style.
                builder.AddAttribute(31, "class", "payments__icon payments__icon--" + pay.PaymentPatternType.ToString());
                builder.AddAttribute(32, CssScope);
                builder.CloseElement();
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "payments__name");
                builder.AddAttribute(35, CssScope);
                builder.AddContent(36, pay.PaymentPatternName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-keypad-input  fill-input");
            builder.AddAttribute(39, CssScope);
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "m-keypad-input__content");
            builder.AddAttribute(42, CssScope);
            // The captured reference fills inputComp; MaxLength 120 caps typed codes, and Enter
            // calls OnEnter.
            builder.OpenComponent<DallalinInput>(43);
            builder.AddComponentParameter(44, "Class", "m-keypad-input__dallalin-input");
            builder.AddComponentParameter(45, "MaxLength", 120);
            builder.AddComponentParameter(46, "IsAutoFocus", true);
            builder.AddComponentParameter(47, "ShowClear", true);
            builder.AddComponentParameter(48, "PlaceHolder", "请输入或扫券码");
            builder.AddComponentParameter(49, "InputType", DallalinInput.DallalinInputType.Text);
            builder.AddComponentParameter(50, "OnEnterAsync", EventCallback.Factory.Create(this, OnEnter));
            builder.AddComponentParameter(51, "Value", couponCode);
            builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { couponCode = value; }));
            builder.AddComponentReferenceCapture(53, value => { inputComp = (DallalinInput)value; });
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(54, "<div class=\"tip-label\" b-b6zu2behni>自动识别仅对扫团购券码生效，手动输入券码无法自动识别</div>");
            // Keypad keys go through OnBeforSendKey first so the coupon input holds focus.
            builder.OpenComponent<NumberKeyboardCompForSystem>(55);
            builder.AddComponentParameter(56, "Class", "m-keyboard-modal__keyboard");
            builder.AddComponentParameter(57, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "m-modal__footer");
            builder.AddAttribute(60, CssScope);
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(63, CssScope);
            builder.OpenElement(64, "button");
            builder.AddAttribute(65, "class", "m-modal__btn m-modal__btn--default");
            // Cancel calls Close with no result, like the header close icon; 验券 submits through
            // OnEnter, so it is also ignored during a scan.
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(67, CssScope);
            builder.AddMarkupContent(68, "取消");
            builder.CloseElement();
            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEnter));
            builder.AddAttribute(72, CssScope);
            builder.AddMarkupContent(73, "验券");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

    }

    /// <summary>
    /// Returned once a coupon is redeemed: the redemption result from UseThirdCouponPayDialog, the
    /// prepare response, the code after space and prefix stripping, the platform type and the
    /// payment used.
    /// </summary>
    public class ThirdCouponPayOrderDishDialogResult
    {
        public ThirdCouponPrepareResponseModel PrepareResponseModel { get; set; }
        public ThirdGroupCouponPayExtraVModel PayCouponResult { get; set; }
        public string CouponCode { get; set; }
        public ThirdPlatformType PlatformType { get; set; }
        public BiPaymentPatternInfo Payment { get; set; }
    }
}
