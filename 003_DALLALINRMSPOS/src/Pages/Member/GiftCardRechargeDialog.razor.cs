/*
 * Shows a point-of-sale dialog that tops up a physical gift card and collects payment for it. On
 * initialization it loads the card by CardId and keeps only the enabled cash, POS and JhfScan
 * payment types. The render tree then offers either preset face-value tiers or a typed custom
 * amount, plus a payment list, a remark box and a no-bonus switch. Tier clicks, custom-amount
 * edits and turning the switch off all pass through OnGearPosition, which keeps rechargeAmount,
 * giftAmount and CurrentGearPosition consistent. The collect button runs OnRecharge, which checks
 * permission and input, builds a MemberRechargeParamModel, opens a payment dialog for the chosen
 * type and, only when that dialog reports payment, submits the order and closes with Yes on
 * success.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.GiftCard;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Models.Entitys;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.MemberCard;

namespace DALLALIN.RMS.POS.Pages.Member
{
    /// <summary>
    /// Dialog whose result is Yes after a successful paid recharge; its body renders only once the
    /// card has been loaded.
    /// </summary>
    public class GiftCardRechargeDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Scope attribute added to every element so the dialog's isolated stylesheet matches only
        /// this markup; the same value is also written literally inside the markup strings below,
        /// so both places must change together.
        /// </summary>
        private const string CssScope = "b-0uv9c9xrwu";

        /// <summary>
        /// Custom-amount input captured during rendering; it stays null until the custom tab has
        /// rendered once, which is why TabChange checks it before use.
        /// </summary>
        private DallalinInput amountInputComp = default!;
        /// <summary>
        /// Principal to charge, either parsed from the typed text or copied from a preset tier;
        /// this is the figure sent as the paid, invoiced and operated amount.
        /// </summary>
        private decimal rechargeAmount = 0;
        private bool enabledGiftAmount; //赠送金额
        private bool selectedGiftAmount;
        /// <summary>
        /// Bonus added on top of the principal; it is zeroed when no-gift is on or no tier matches,
        /// and otherwise comes from the tier or the edit dialog.
        /// </summary>
        private decimal giftAmount = 0;

        private bool enabledPackage;
        private bool selectedPackage;

        private bool allowChargeAdjustGiveMoney;//允许充值调整赠送金额
        private bool allowChangeTicketNumber;//有权限修改预存单据号

        /// <summary>
        /// Payment method picked in the payment list; null until the cashier chooses one, and
        /// OnRecharge refuses to continue without it.
        /// </summary>
        private BiPaymentPatternInfo? CurrentPayment = default!;

        private int currentMemberTicketNum;

        private bool btnDisabled;

        /// <summary>
        /// Re-entry guard for OnRecharge, so a second tap cannot start another payment while one is
        /// in progress; it is released when the payment dialog returns unpaid or after the order
        /// call.
        /// </summary>
        private bool isExcuting;

        /// <summary>
        /// Identifier of the card to recharge; it is read once in OnInitializedAsync, so changing
        /// it later does not reload the card.
        /// </summary>
        [Parameter]
        public long CardId { get; set; }

        /// <summary>
        /// Card details fetched by CardId; while null the dialog renders only a no-card message,
        /// and the handlers that read it rely on it having been loaded.
        /// </summary>
        private PhysicalCardDetailResponse? CurrentPhysicalCard { get; set; } = default!;

        [Parameter]
        public EventCallback OnInvoice { get; set; }


        /// <summary>
        /// 当前选中的档位
        /// </summary>
        private GiftCardGiveConfig.FaceValue? CurrentGearPosition { get; set; }

        /// <summary>
        /// Active tab: 1 lists preset tiers, 2 shows the custom amount input with a keypad; any
        /// other value would render neither.
        /// </summary>
        public int tabtype = 1;

        /// <summary>
        /// Raw text shown in the custom input, kept apart from the parsed rechargeAmount so partial
        /// input such as a trailing separator survives re-rendering.
        /// </summary>
        private string rechargeAmountStr = "";

        /// <summary>
        /// Binds the custom input: the getter returns the raw text, and the setter stores it and
        /// re-parses it into rechargeAmount.
        /// </summary>
        public string RechargeAmount
        {
            get
            {
                return rechargeAmountStr;
            }
            set
            {
                rechargeAmountStr = value;
                // On failure TryParse writes 0 to rechargeAmount, so empty or non-numeric text
                // such as "" or "abc" sets the principal to 0 instead of keeping its previous
                // value; the discard ignores the success flag.
                _ = decimal.TryParse(value, out rechargeAmount);
                // Requests a re-render so the summary amounts show the new principal at once.
                StateHasChanged();
            }
        }

        /// <summary>
        /// 不赠送
        /// </summary>
        private bool isNoGift { get; set; }

        private bool isFreeRecharge { get; set; }

        /// <summary>
        /// 总额=本金+赠送
        /// </summary>
        private decimal TotalAmount => rechargeAmount + (selectedGiftAmount ? giftAmount : 0);

        /// <summary>
        /// Free-text remark bound to the textarea and sent as the request's Remark; null until
        /// edited.
        /// </summary>
        private string? remark { get; set; }

        /// <summary>
        /// The card is fetched inside InvokeInLoadingWithLoadingTimer; if the lookup yields
        /// nothing, CurrentPhysicalCard stays null and rendering shows the empty-state message
        /// instead of the form.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                CurrentPhysicalCard = await new MemberApi().GetPhysicalCardByCardId(CardId);
                return true;
            });
            // Payment types come from the in-memory cache, so they are loaded after the card
            // without another remote call.
            await LoadData();

            await base.OnInitializedAsync();
        }

        private async Task LoadData()
        {
            // Keeps a reference to the cached payment-type list; LoadRechargeData does not alter
            // it, because FindAll builds new lists.
            allPayments = DataCache.Instance.PaymentTypes;
            LoadRechargeData();
            await Task.CompletedTask;
        }


        private void LoadRechargeData()
        {
            // Only enabled methods (IsEnable == 1) of cash, POS or JhfScan type are offered for
            // recharge; a cache holding cash, POS and a disabled scan method yields just cash and
            // POS.
            rechargePayments = allPayments.FindAll(o => o.IsEnable == 1).FindAll(o =>
                    o.PaymentPatternType == (int)PaymentPatternType.CASH || o.PaymentPatternType == (int)PaymentPatternType.POS || o.PaymentPatternType == (int)PaymentPatternType.JhfScan);
            OnPresentChanged();
        }

        private List<BiPaymentPatternInfo> allPayments = [];
        private List<BiPaymentPatternInfo> rechargePayments = [];

        /// <summary>
        /// Switching tabs drops the principal, the bonus and the tier selection, so amounts chosen
        /// in one mode never carry into the other.
        /// </summary>
        private async Task TabChange(int tab)
        {
            tabtype = tab;
            rechargeAmount = 0;
            giftAmount = 0;
            isFreeRecharge = tab == 2;
            CurrentGearPosition = null;

            // Selecting all the text lets the next keypad entry replace the old amount instead of
            // appending to it.
            if (amountInputComp != null)
            {
                await amountInputComp.SelectAllTextAsync();
            }
        }

        /// <summary>
        /// 虚拟键盘输入时
        /// </summary>
        /// <returns></returns>
        private async Task OnBeforSendKey()
        {
            // Runs before the on-screen keypad sends a key: if no text field has focus, focus
            // moves to the amount input so the key lands there.
            await Invoke(async () =>
            {
                // Calls a page-level JavaScript function by this name that reports whether a text
                // element currently has focus.
                var isTextFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (isTextFoucs == false)
                {
                    await amountInputComp.FocusAsync();
                }
            });
        }

        /// <summary>
        /// Turns a tier choice into amounts: it records the tier, leaves free-recharge mode and,
        /// for a non-null tier, copies its SelfAmount into the principal and computes the bonus
        /// unless no-gift is on. Preset clicks, custom-amount matching and turning no-gift off all
        /// call it.
        /// </summary>
        private void OnGearPosition(GiftCardGiveConfig.FaceValue item)
        {
            CurrentGearPosition = item;
            isFreeRecharge = false;
            // Can be null when a custom amount matches no preset; then the selection and mode
            // change and the bonus is cleared.
            if (CurrentGearPosition == null)
            {
                // rechargeAmount is not touched here, so a typed custom amount is kept.
                giftAmount = 0;
            }
            else
            {
                // The tier's own amount overrides whatever was typed, so picking a preset charges
                // exactly that amount.
                rechargeAmount = CurrentGearPosition.SelfAmount;
                // With no-gift on, giftAmount is left untouched; the no-gift switch has already
                // set it to 0.
                if (!isNoGift)
                {
                    // GiveType decides how GiveAmount is read: as a fixed bonus for GiveMoney, or
                    // as a percentage of the tier amount for GiftDiscount.
                    if (CurrentPhysicalCard.GiftCardGiveConfigModel.GiveType == GiftCardGiveType.GiveMoney)
                    {
                        giftAmount = CurrentGearPosition.GiveAmount;
                    }
                    else if (CurrentPhysicalCard.GiftCardGiveConfigModel.GiveType == GiftCardGiveType.GiftDiscount)
                    {
                        // Percentage bonus: a tier of 200 with GiveAmount 5 gives 200 * (5 / 100)
                        // = 200 * 0.05 = 10; decimal division keeps the fraction exact.
                        giftAmount = CurrentGearPosition.SelfAmount * (CurrentGearPosition.GiveAmount / 100);
                    }
                }
            }
        }

        /// <summary>
        /// 点击标签充值按钮
        /// </summary>
        private async Task OnApplyRechargeScheme()
        {
            ThrowMsgExIF(rechargeAmount < 0, "充值金额不能小于0");
            OnPresentChanged();

            await Task.CompletedTask;
        }

        private void OnFreeRecharge()
        {
            rechargeAmount = 0;
            giftAmount = 0;
            isFreeRecharge = true;
        }

        /// <summary>
        /// 自定义充值金额变化时
        /// </summary>
        /// <returns></returns>
        private async Task OnFreeRechargeAmountChanged()
        {
            // Finds the first preset whose SelfAmount equals the parsed principal: typing 200 when
            // a 200 tier exists applies that tier and its bonus, while typing 150 with no such
            // tier yields null. A missing card, config or face-value list also yields null.
            var gear = CurrentPhysicalCard?.GiftCardGiveConfigModel?.FaceValues?.FirstOrDefault(x => x.SelfAmount == rechargeAmount);
            // The ! only suppresses nullable warnings; a null tier is passed on and handled by
            // OnGearPosition's null branch, which keeps the typed principal and clears the bonus.
            OnGearPosition(gear!);
            await Task.CompletedTask;
        }

        private async Task ClearPresent()
        {
            OnPresentChanged();

            await Task.CompletedTask;
        }

        private void OnPresentChanged()
        {
        }

        /// <summary>
        /// 调整赠送金额的授权
        /// </summary>
        /// <returns></returns>
        private async Task OnChargeAdjustGiveMoneyAuth()
        {
        }

        /// <summary>
        /// 修改预存单据号的授权
        /// </summary>
        /// <returns></returns>
        private async Task OnChangeTicketNumberAuth()
        {
        }

        /// <summary>
        /// 修改赠送金额
        /// </summary>
        /// <returns></returns>
        private async Task OnUpdateGiveAmount()
        {
            // Mirrors the disabled edit button: with no-gift on, the bonus stays 0 and cannot be
            // edited.
            if (isNoGift)
            {
                return;
            }

            // Opens the edit dialog seeded with the current bonus under the GiveAmount parameter.
            var c = new DialogCompOption
            {
                Title = "修改赠送金额",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["GiveAmount"] = giftAmount,
                }
            };
            // The dialog's decimal result is the proposed new bonus.
            var giveAmount = await AlertDialog.ShowDialog<MemberRechargeUpdateGiftAmoutDialog, decimal>(c);
            // Only a positive result replaces the bonus, so a returned 0 or negative value keeps
            // the current one; the bonus cannot be lowered to 0 through this dialog.
            if (giveAmount > 0)
            {
                giftAmount = giveAmount;
            }
        }
        /// <summary>
        /// 不赠送
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private Task OnChangeNoGift(bool state)
        {
            isNoGift = state;
            if (isNoGift)
            {
                giftAmount = 0;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handler for the no-gift switch: turning it on zeroes the bonus, and turning it off
        /// recomputes the bonus from the current tier.
        /// </summary>
        private void OnIsNoGiftChanged()
        {
            if (isNoGift)
            {
                giftAmount = 0;
            }
            else
            {
                // With no tier selected this passes null, which keeps the typed principal and
                // leaves the bonus at 0; with a tier it reapplies that tier's principal and bonus.
                OnGearPosition(CurrentGearPosition!);
            }
        }

        private async Task OnClose()
        {
            await Close(DialogResult.No);
        }

        /// <summary>
        /// Handler for the collect button in the footer; starts OnRecharge.
        /// </summary>
        private async Task Recharge()
        {
            await OnRecharge(1);
        }

        private async Task RechargeThenInvoice()
        {
            await OnRecharge(2);
        }

        /// <summary>
        /// Validates the input, builds the recharge request, collects payment through a dialog for
        /// the payment type and submits the order. The checks run in a fixed order: ChargeSave
        /// permission, a positive principal, then a chosen payment method. Only after all of them
        /// pass is the isExcuting guard taken, so a failed check never leaves the guard set.
        /// </summary>
        private async Task OnRecharge(int nextType = 1)
        {
            await Invoke(async () =>
            {
                // Stops as soon as RightVerifyPower reports that the operator lacks the ChargeSave
                // right.
                if (!await RightVerifyPower(PosOperateType.ChargeSave))
                {
                    return;
                }

                // Zero or negative principals are rejected, so a recharge cannot consist of a
                // bonus alone.
                if (rechargeAmount <= 0)
                {
                    await AlertDialog.ShowErrorMessage("充值金额不能为0！");
                    return;
                }

                if (CurrentPayment == null)
                {
                    await AlertDialog.ShowErrorMessage("请选择支付方式！");
                    return;
                }

                // Taken after validation so an error message does not lock the button; from here
                // the flag is released when payment is not confirmed or after the order call.
                if (isExcuting)
                    return;

                isExcuting = true;

                // Amount, OperationAmount, InvoiceAmount and PaidIncomeAmount all equal the
                // principal, while the bonus travels separately in GiftAmount and the GiveList
                // money entry: for 200 plus a 10 bonus the customer pays 200. TradeNo is 401, then
                // the shop code, then a fresh snowflake id, so every attempt gets a new number.
                // PaymentAccountType copies PaymentPatternType, and the handover id is fetched
                // before any payment dialog opens.
                var BuyRequest = new MemberRechargeParamModel
                {
                    BusinessType = BusinessType.POSPhysicalCardRecharge,
                    PaymentPatternId = CurrentPayment.PaymentPatternId,
                    PaymentPatternName = CurrentPayment.PaymentPatternName,
                    PaymentPatternType = CurrentPayment.PaymentPatternType,
                    PaymentAccountType = CurrentPayment.PaymentPatternType,
                    TradeNo = $"{401}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                    TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                    TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                    BusinessDate = DataCache.Instance.CurrentBusinessDate,
                    HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),
                    BarCode = string.Empty,
                    BusinessId = 0,
                    CardId = CurrentPhysicalCard.CardId,
                    OperationAmount = rechargeAmount,

                    SalerId = LocalData.CurrentStaffId,
                    StaffId = LocalData.CurrentStaffId,
                    JhfMerchantCode = string.Empty,
                    ActivityId = 0,
                    TapPositionId = 0,
                    Amount = rechargeAmount,
                    GiftAmount = giftAmount,
                    GiftScore = 0,
                    InvoiceAmount = rechargeAmount,
                    PaidIncomeAmount = rechargeAmount,
                    Remark = remark,
                    PayType = 0,
                    IsNoGift = isNoGift,
                    GiveList = new List<CardRechargeGiveParamModel>
                    {
                        new()
                        {
                            // Two give entries are always sent: money carrying the current bonus
                            // (0 when no-gift is on) and score carrying 0.
                            GiveType = RechargeGiveType.GiveMoney,
                            GiveCount = giftAmount
                        },
                        new()
                        {
                            GiveType = RechargeGiveType.GiveScore,
                            GiveCount = 0
                        }
                    }
                };

                // Starts as a fresh response; for a payment type not covered by the cases below it
                // is used unchanged.
                var confirmRequest = new ConfirmPaymentResponse();
                // Cash, POS and General share the amount-entry PaymentDialog, which also receives
                // the method itself; JhfScan uses ScanPayDialog, which returns a scanned barcode.
                switch ((PaymentPatternType)CurrentPayment.PaymentPatternType)
                {
                    case PaymentPatternType.CASH:
                    case PaymentPatternType.POS:
                    case PaymentPatternType.General:
                        var option = new DialogCompOption
                        {
                            Title = CurrentPayment.PaymentPatternName + "收款",
                            IsKeyboard = true,
                            Size = Size.Small,
                            ComponentParamters = new Dictionary<string, object>
                            {
                                ["Payment"] = CurrentPayment,
                                ["ParamModel"] = new ConfirmPaymentResponse { PayAmount = BuyRequest.OperationAmount }
                            }
                        };
                        // The due amount passed to the dialog is OperationAmount, the principal
                        // only; the bonus is not charged.
                        confirmRequest = await AlertDialog.ShowDialog<PaymentDialog, ConfirmPaymentResponse>(option);
                        break;
                    case PaymentPatternType.JhfScan:
                        var dialogOption = new DialogCompOption
                        {
                            Title = CurrentPayment.PaymentPatternName + "收款",
                            IsKeyboard = true,
                            Size = Size.Small,
                            ComponentParamters = new Dictionary<string, object>
                            {
                                ["ParamModel"] = new ConfirmPaymentResponse { PayAmount = BuyRequest.OperationAmount }
                            }
                        };
                        confirmRequest = await AlertDialog.ShowDialog<ScanPayDialog, ConfirmPaymentResponse>(dialogOption);
                        // Copies the scanned code into the request so the order call can charge
                        // it; ?. keeps a null dialog result from throwing and leaves BarCode null.
                        BuyRequest.BarCode = confirmRequest?.BarCode;
                        break;
                }

                //如果需要支付才显示
                if (confirmRequest?.IsPay == true)
                {
                    // Only a dialog that reports IsPay == true leads to the order call; a null or
                    // unpaid result goes to the else branch.
                    var returnValue = await Invoke(async () =>
                    {
                        // Repeats the payment-method check inside the wrapped call, so a missing
                        // method surfaces there as a message exception.
                        ThrowMsgExIF(CurrentPayment == null, "请选择支付方式！");
                        var service = new RechargeService();
                        // ExecuteStatus 2 is the only status treated as success; any other value
                        // shows ExecuteErrorMsg and returns false, so the dialog stays open for
                        // another attempt.
                        var response = await service.OrderPayAsync(BuyRequest);
                        if (response.ExecuteStatus == 2)
                        {
                            await AlertDialog.ShowInfoMessage("支付成功");
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage(response.ExecuteErrorMsg);
                            return false;
                        }

                        return true;
                    }, null, () =>
                    {
                        // Passed as the last callback to Invoke so the re-entry guard is released
                        // after the order call, whether it returned true or false.
                        isExcuting = false;
                        return Task.CompletedTask;
                    });

                    if (returnValue)
                    {
                        // Closing with Yes happens only after the order call reported status 2.
                        await Close(DialogResult.Yes);
                    }
                }
                else
                {
                    // The payment dialog returned without payment: release the guard so the
                    // cashier can try again.
                    isExcuting = false;
                }

            });
        }

        /// <summary>
        /// Builds the dialog markup directly. The integer passed to each call is a fixed sequence
        /// number that the renderer uses to match frames between renders, so each position keeps
        /// its own number and must not be renumbered dynamically.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal gift-card-recharge-modal");
            builder.AddAttribute(2, "data-flag", "GiftCardRechargeDialog");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-0uv9c9xrwu>礼品卡充值</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-0uv9c9xrwu></i>");
            builder.CloseElement();
            builder.CloseElement();

            // Until the card is loaded, or if the lookup found nothing, only the header and a
            // no-card message render.
            if (CurrentPhysicalCard != null)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "m-modal__body gift-card-recharge-modal__body");
                builder.AddAttribute(15, CssScope);
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "s-layout");
                builder.AddAttribute(18, CssScope);

                // 卡信息
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "s-layout__header");
                builder.AddAttribute(21, CssScope);
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "gift-card");
                builder.AddAttribute(24, CssScope);
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "gift-card__container");
                builder.AddAttribute(27, CssScope);
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "gift-card__left");
                builder.AddAttribute(30, CssScope);
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "gift-card__no");
                builder.AddAttribute(33, CssScope);
                builder.AddContent(34, CurrentPhysicalCard.CardFaceNum);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "gift-card__control");
                builder.AddAttribute(38, CssScope);
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "gift-card__balance");
                builder.AddAttribute(41, CssScope);
                builder.AddMarkupContent(42, "<span class=\"gift-card__balance-label\" b-0uv9c9xrwu>余额</span>");
                builder.OpenElement(43, "span");
                builder.AddAttribute(44, "class", "gift-card__balance-value b-cn-money");
                builder.AddAttribute(45, CssScope);
                // Balance as loaded in OnInitializedAsync; it is not fetched again while the
                // dialog is open.
                builder.AddContent(46, CurrentPhysicalCard.Balance);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "s-layout__body");
                builder.AddAttribute(50, CssScope);

                // 左侧：充值档位、支付方式、备注
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "s-layout__left");
                builder.AddAttribute(53, CssScope);
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "recarge-tab");
                builder.AddAttribute(56, CssScope);
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "recarge-tab__label");
                builder.AddAttribute(59, CssScope);
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "recarge-tab__label");
                builder.AddAttribute(62, CssScope);
                builder.OpenElement(63, "div");
                // The active class marks the current tab; clicking either tab goes through
                // TabChange, which resets the amounts.
                builder.AddAttribute(64, "class", "recarge-tab__label-item  " + (tabtype == 1 ? "active" : ""));
                builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TabChange(1)));
                builder.AddAttribute(66, CssScope);
                builder.AddMarkupContent(67, "充值活动");
                builder.CloseElement();
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "recarge-tab__label-item  " + (tabtype == 2 ? "active" : ""));
                builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TabChange(2)));
                builder.AddAttribute(72, CssScope);
                builder.AddMarkupContent(73, "自定义充值");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "recarge-tab__content");
                builder.AddAttribute(77, CssScope);
                if (tabtype == 1)
                {
                    // Preset tiers render only when the card's give config has at least one face
                    // value; otherwise an empty-state message is shown.
                    if (CurrentPhysicalCard.GiftCardGiveConfigModel?.FaceValues?.Count > 0)
                    {
                        builder.OpenElement(78, "div");
                        builder.AddAttribute(79, "class", "rechage-activity");
                        builder.AddAttribute(80, CssScope);
                        foreach (var item in CurrentPhysicalCard.GiftCardGiveConfigModel.FaceValues)
                        {
                            builder.OpenElement(81, "div");
                            // Each tile's click passes its own item to OnGearPosition; a foreach
                            // variable is captured per iteration, so every lambda keeps its own
                            // tile.
                            builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnGearPosition(item)));
                            // A tile is highlighted by comparing GearPositionId, so the selection
                            // survives re-rendering as long as the ids stay the same.
                            builder.AddAttribute(83, "class", "rechage-activity__item " + (CurrentGearPosition?.GearPositionId == item.GearPositionId ? " selected" : ""));
                            builder.AddAttribute(84, CssScope);
                            builder.OpenElement(85, "div");
                            builder.AddAttribute(86, "class", "rechage-activity__item-main");
                            builder.AddAttribute(87, CssScope);
                            builder.AddContent(88, item.SelfAmount);
                            builder.CloseElement();
                            builder.OpenElement(90, "div");
                            builder.AddAttribute(91, "class", "rechage-activity__item-desc");
                            builder.AddAttribute(92, CssScope);
                            builder.AddMarkupContent(93, "赠 ");
                            // Shows the bonus using the same rule as OnGearPosition: GiveMoney
                            // shows GiveAmount directly, and any other type shows the percentage
                            // result, e.g. a 100 tier with 8 shows 100 * 0.08 = 8.00.
                            builder.AddContent(94, CurrentPhysicalCard.GiftCardGiveConfigModel.GiveType == GiftCardGiveType.GiveMoney
                                ? item.GiveAmount
                                : item.SelfAmount * (item.GiveAmount / 100));
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(95, "<div class=\"m-empty\" b-0uv9c9xrwu><div class=\"m-empty__text\" b-0uv9c9xrwu>暂无充值活动</div></div>");
                    }
                }
                if (tabtype == 2)
                {
                    builder.OpenElement(96, "div");
                    builder.AddAttribute(97, "class", "rechage-custom");
                    builder.AddAttribute(98, CssScope);
                    builder.OpenElement(99, "div");
                    builder.AddAttribute(100, "class", "rechage-custom__left");
                    builder.AddAttribute(101, CssScope);
                    builder.AddMarkupContent(102, "<span class=\"rechage-custom__left-text\" b-0uv9c9xrwu>充值金额</span>");
                    builder.OpenComponent<DallalinInput>(103);
                    builder.AddComponentParameter(104, "Class", "rechage-custom__left-pwd-input");
                    builder.AddComponentParameter(105, "PlaceHolder", "请输入");
                    // Decimal input bound to RechargeAmount; each change updates the parsed
                    // principal and then tries to match a preset tier.
                    builder.AddComponentParameter(106, "InputType", DallalinInput.DallalinInputType.Decimal);
                    builder.AddComponentParameter(107, "UseInputEvent", true);
                    builder.AddComponentParameter(108, "IsAutoFocus", true);
                    builder.AddComponentParameter(109, "KeyBoardType", KeyBoardType.Null);
                    builder.AddComponentParameter(110, "Value", RechargeAmount);
                    builder.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
                    {
                        // Order matters: the text must be parsed into rechargeAmount before the
                        // tier lookup reads it.
                        RechargeAmount = value;
                        await OnFreeRechargeAmountChanged();
                    }));
                    // Captures the input so TabChange and OnBeforSendKey can select its text or
                    // focus it.
                    builder.AddComponentReferenceCapture(112, value => amountInputComp = (DallalinInput)value);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(114, "div");
                    builder.AddAttribute(115, "class", "rechage-custom__right");
                    builder.AddAttribute(116, CssScope);
                    builder.OpenComponent<NumberKeyboardCompForSystem>(117);
                    builder.AddComponentParameter(118, "Class", "rechage-custom__right-keyboard");
                    // Keypad hook that moves focus to the amount input before each key is sent.
                    builder.AddComponentParameter(119, "BeforSendKey", new Func<Task>(OnBeforSendKey));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(121, "div");
                builder.AddAttribute(122, "class", "rechage-pay");
                builder.AddAttribute(123, CssScope);
                builder.AddMarkupContent(124, "<div class=\"rechage-pay__title\" b-0uv9c9xrwu>支付方式</div>");
                builder.OpenElement(125, "div");
                builder.AddAttribute(126, "class", "rechage-pay__content");
                builder.AddAttribute(127, CssScope);
                builder.OpenComponent<PaymentListComp>(128);
                // The payment list shows only the filtered recharge methods; the selected one
                // flows back through CurrentPaymentChanged into CurrentPayment.
                builder.AddComponentParameter(129, "PaymentList", rechargePayments);
                builder.AddComponentParameter(130, "CurrentPayment", CurrentPayment);
                builder.AddComponentParameter(131, "CurrentPaymentChanged", EventCallback.Factory.Create<BiPaymentPatternInfo>(this, (BiPaymentPatternInfo value) =>
                {
                    CurrentPayment = value;
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(133, "div");
                builder.AddAttribute(134, "class", "recharge-remark");
                builder.AddAttribute(135, CssScope);
                builder.AddMarkupContent(136, "<div class=\"recharge-remark__title\" b-0uv9c9xrwu>充值备注（可以在储值明细表查看原因字段）</div>");
                builder.OpenElement(137, "div");
                builder.AddAttribute(138, "class", "recharge-remark__content");
                builder.AddAttribute(139, CssScope);
                builder.OpenComponent<InputTextArea>(140);
                builder.AddComponentParameter(141, "Class", "recharge-remark__textarea");
                builder.AddComponentParameter(142, "placeholder", "请输入备注");
                builder.AddComponentParameter(143, "rows", "4");
                builder.AddComponentParameter(144, "Value", remark);
                builder.AddComponentParameter(145, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
                {
                    remark = value;
                }));
                // ValueExpression identifies the bound field for the form input, alongside Value
                // and ValueChanged.
                builder.AddComponentParameter(146, "ValueExpression", (Expression<Func<string?>>)(() => remark));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // 右侧：本次充值及赠送
                builder.OpenElement(148, "div");
                builder.AddAttribute(149, "class", "s-layout__right");
                builder.AddAttribute(150, CssScope);
                builder.OpenElement(151, "div");
                builder.AddAttribute(152, "class", "recharge-discount");
                builder.AddAttribute(153, CssScope);
                builder.OpenElement(154, "div");
                builder.AddAttribute(155, "class", "recharge-discount__header");
                builder.AddAttribute(156, CssScope);
                builder.OpenElement(157, "div");
                builder.AddAttribute(158, "class", "recharge-discount__header-title");
                builder.AddAttribute(159, CssScope);
                builder.AddMarkupContent(160, "<span class=\"recharge-discount__header-title-label\" b-0uv9c9xrwu>当前充值：</span>");
                builder.OpenElement(161, "div");
                builder.AddAttribute(162, "class", "recharge-discount__header-title-value");
                builder.AddAttribute(163, CssScope);
                builder.AddMarkupContent(164, "<span b-0uv9c9xrwu>充值</span>");
                builder.OpenElement(165, "span");
                builder.AddAttribute(166, "class", "b-cn-money");
                builder.AddAttribute(167, CssScope);
                // Principal alone, as parsed from the input or taken from the tier.
                builder.AddContent(168, rechargeAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(170, "div");
                builder.AddAttribute(171, "class", "recharge-discount__header-desc");
                builder.AddAttribute(172, CssScope);
                builder.AddMarkupContent(173, "<span b-0uv9c9xrwu>本次充值本金</span>");
                builder.OpenElement(174, "span");
                builder.AddAttribute(175, "class", "b-cn-money");
                builder.AddAttribute(176, CssScope);
                builder.AddContent(177, rechargeAmount);
                builder.AddMarkupContent(178, "、");
                builder.CloseElement();
                builder.AddMarkupContent(180, "<span b-0uv9c9xrwu>赠送</span>");
                builder.OpenElement(181, "span");
                builder.AddAttribute(182, "class", "b-cn-money");
                builder.AddAttribute(183, CssScope);
                builder.AddContent(184, giftAmount);
                builder.AddMarkupContent(185, "，");
                builder.CloseElement();
                builder.AddMarkupContent(187, "<span b-0uv9c9xrwu>充值总额</span>");
                builder.OpenElement(188, "span");
                builder.AddAttribute(189, "class", "b-cn-money");
                builder.AddAttribute(190, CssScope);
                // The header total adds principal and bonus, e.g. 200 + 10 = 210.
                builder.AddContent(191, rechargeAmount + giftAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(193, "div");
                builder.AddAttribute(194, "class", "recharge-discount__body");
                builder.AddAttribute(195, CssScope);
                builder.OpenElement(196, "div");
                builder.AddAttribute(197, "class", "discount");
                builder.AddAttribute(198, CssScope);
                builder.OpenElement(199, "div");
                builder.AddAttribute(200, "class", "discount__header");
                builder.AddAttribute(201, CssScope);
                builder.OpenElement(202, "div");
                builder.AddAttribute(203, "class", "discount-title");
                builder.AddAttribute(204, CssScope);
                builder.AddMarkupContent(205, "<span class=\"discount-title__text\" b-0uv9c9xrwu>赠送项目(1项)</span>");
                builder.OpenElement(206, "div");
                builder.AddAttribute(207, "class", "discount-title__switch");
                builder.AddAttribute(208, CssScope);
                builder.AddMarkupContent(209, "<span b-0uv9c9xrwu>本次充值不增送</span>");
                builder.OpenComponent<Switch>(210);
                builder.AddComponentParameter(211, "class", "discount-title__switch");
                builder.AddComponentParameter(212, "Value", isNoGift);
                builder.AddComponentParameter(213, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
                {
                    // The new state is stored before OnIsNoGiftChanged reads it.
                    isNoGift = value;
                    OnIsNoGiftChanged();
                }));
                builder.AddComponentParameter(214, "ValueExpression", (Expression<Func<bool>>)(() => isNoGift));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(216, "div");
                builder.AddAttribute(217, "class", "discount__body");
                builder.AddAttribute(218, CssScope);
                builder.OpenElement(219, "div");
                builder.AddAttribute(220, "class", "discount-give");
                builder.AddAttribute(221, CssScope);
                builder.OpenElement(222, "div");
                builder.AddAttribute(223, "class", "discount-give__item");
                builder.AddAttribute(224, CssScope);
                builder.AddMarkupContent(225, "<img class=\"discount-give__item-img\" src=\"images/member/gift-money.png\" alt b-0uv9c9xrwu>");
                builder.OpenElement(226, "span");
                builder.AddAttribute(227, "class", "discount-give__item-text");
                builder.AddAttribute(228, CssScope);
                builder.AddMarkupContent(229, "<span b-0uv9c9xrwu>赠送金额：</span>");
                builder.OpenElement(230, "span");
                builder.AddAttribute(231, "class", "b-cn-money");
                builder.AddAttribute(232, CssScope);
                builder.AddContent(233, giftAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(235, "button");
                builder.AddAttribute(236, "class", "discount-give__item-btn");
                builder.AddAttribute(237, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnUpdateGiveAmount));
                // Disabled while no-gift is on, matching the early return in OnUpdateGiveAmount.
                builder.AddAttribute(238, "disabled", isNoGift);
                builder.AddAttribute(239, CssScope);
                builder.AddMarkupContent(240, "修改");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // 底部操作栏
                builder.OpenElement(241, "div");
                builder.AddAttribute(242, "class", "m-modal__footer gift-card-recharge-modal__footer");
                builder.AddAttribute(243, CssScope);
                builder.OpenElement(244, "div");
                builder.AddAttribute(245, "class", "actions");
                builder.AddAttribute(246, CssScope);
                builder.OpenElement(247, "div");
                builder.AddAttribute(248, "class", "actions__left");
                builder.AddAttribute(249, CssScope);
                builder.OpenElement(250, "div");
                builder.AddAttribute(251, "class", "actions__total");
                builder.AddAttribute(252, CssScope);
                builder.AddMarkupContent(253, "<span class=\"actions__total-label\" b-0uv9c9xrwu>充值金额</span>");
                builder.OpenElement(254, "span");
                builder.AddAttribute(255, "class", "actions__total-value b-cn-money");
                builder.AddAttribute(256, CssScope);
                // The footer figure uses TotalAmount, which includes the bonus only while
                // selectedGiftAmount is set.
                builder.AddContent(257, $"{TotalAmount}");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(259, "div");
                builder.AddAttribute(260, "class", "actions__right");
                builder.AddAttribute(261, CssScope);
                builder.OpenElement(262, "button");
                builder.AddAttribute(263, "class", "m-btn m-btn--default m-btn--xl");
                // Cancel calls Close without a result argument.
                builder.AddAttribute(264, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
                builder.AddAttribute(265, CssScope);
                builder.AddMarkupContent(266, "取消");
                builder.CloseElement();
                builder.OpenElement(268, "button");
                builder.AddAttribute(269, "class", "m-btn m-btn--primary-gradient m-btn--xl");
                // Main action: runs Recharge, the full validate, pay and submit flow.
                builder.AddAttribute(270, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Recharge));
                builder.AddAttribute(271, CssScope);
                builder.AddMarkupContent(272, "<span b-0uv9c9xrwu>充值并收款</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // No-card fallback, still inside the root element that is closed below.
                builder.AddMarkupContent(273, "<div class=\"m-modal__body gift-card-recharge-modal__body\" b-0uv9c9xrwu><div class=\"m-modal__empty\" b-0uv9c9xrwu><div class=\"m-modal__empty-text\" b-0uv9c9xrwu>没有礼品卡信息</div></div></div>");
            }

            // Closes the root modal element opened at the start, in both branches.
            builder.CloseElement();
        }
    }
}
