/*
 * Shows a modal for paying an order with a member card. On init it fetches the card from MemberApi
 * and asks the server how much balance can be used. That figure is capped at the order's
 * outstanding amount and prefilled into the amount input. Each edit, from typing or the on-screen
 * number keyboard, recomputes the shortfall shown under the input, and a recharge reloads the card
 * and the cap. Submit validates the amount, runs the password and permission checks the
 * ConsumptionService asks for, and then hands a MemberCardPayEventArgs to the caller's OnSubmit
 * callback, which does the actual payment.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.POS.WinForms.Controls;
using System.Threading.Tasks;
using OrderAmountLogic = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;
/// <summary>
/// Dialog whose markup is built by hand in BuildRenderTree; the opener supplies Service, CurrentPay
/// and OnSubmit as parameters.
/// </summary>
public class MemberCardPayDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Added as a bare attribute on every rendered element, so stylesheet rules scoped to this
    /// attribute match the dialog's markup.
    /// </summary>
    private const string CssScope = "b-ce5bb3zt8c";

    [Parameter]
    public ConsumptionService Service { get; set; } = default!;

    [Parameter]
    public BiPaymentPatternInfo CurrentPay { get; set; } = default!;

    [Parameter]
    public Func<MemberCardPayEventArgs, Task>? OnSubmit { get; set; }

    /// <summary>
    /// Null until LoadCardPayInfo finds the card; RenderBody omits the card panel while it is null.
    /// </summary>
    CardDetailVModel? card;
    /// <summary>
    /// Upper bound for the input's Max and the test for whether the card can cover the whole order.
    /// </summary>
    decimal maxCanPayAmount = 0;
    /// <summary>
    /// Outstanding order amount minus the entered amount; only PayAmountChanged updates it.
    /// </summary>
    decimal totalObligationAmount;
    /// <summary>
    /// Kept as text because the input binds a string; every use parses it with ToDecimal.
    /// </summary>
    string? payAmount;
    /// <summary>
    /// Filled by the reference capture in RenderBody, so it is null before the first render.
    /// </summary>
    DallalinInput? inputComp;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // After a 100 ms pause all input text is selected, so the first typed digit replaces
            // the prefilled maximum instead of appending to it.
            await Task.Delay(100);

            if (inputComp is not null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await LoadCardPayInfo();
    }

    /// <summary>
    /// Given to the number keyboard as BeforSendKey. If the JS check reports that no text field has
    /// focus, it focuses the amount input so the pressed key lands there.
    /// </summary>
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            var isTextFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isTextFocus)
            {
                await inputComp!.FocusAsync();
            }
        });
    }


    private Task LoadCardPayInfo()
    {
        return InvokeInLoadingWithLoadingTimer(async () =>
        {
            var memberApi = new MemberApi();
            // The cast throws if CardInfo is null or not a CardVModel.
            card = await memberApi.GetMemberCardById(((CardVModel)Service.OrderLogic.CardInfo!).CardId);

            if (card is null)
            {
                // When no card comes back, an error is shown and the dialog closes with
                // DialogResult.No.
                await AlertDialog.ShowErrorMessage("无法获取到会员卡信息");

                await Close(DialogResult.No);
                return;
            }

            // The amount for dishes that may not be paid by card goes to the server along with the
            // order totals when it works out the usable balance.
            decimal notAllowCardPayDishAmount = Service.GetNotAllowCardPayDishAmount(default);
            maxCanPayAmount = await memberApi.GetCanUseBalanceForConsume(card.CardId, Service.OrderLogic.TotalObligationAmount, Service.OrderLogic.NeedPayAmount, notAllowCardPayDishAmount);
            // Example: the server allows 500 but the order owes 320, so the maximum becomes 320.
            maxCanPayAmount = Math.Min(Service.OrderLogic.TotalObligationAmount, maxCanPayAmount);

            // Because the input is reset to the maximum here, a reload after a recharge discards
            // whatever amount was typed.
            payAmount = maxCanPayAmount.ToString();
        });
    }


    Task PayAmountChanged()
    {
        // Only a non-negative parsed amount updates the shortfall. Example: owed 320 and entered
        // 200 leaves 120.
        if (payAmount.ToDecimal() >= 0)
        {
            totalObligationAmount = Service.OrderLogic.TotalObligationAmount - payAmount.ToDecimal();
        }

        return Task.CompletedTask;
    }

    Task CardRecharge()
    {
        return Invoke(async () =>
        {
            var option = new DialogCompOption
            {
                Title = "会员充值",
                Size = Size.Large,
                ComponentParamters = new()
                {
                    { nameof(MemberRechargeDialog.CurrentMemberCard), card }
                }
            };

            // A null result leaves the card data untouched.
            var result = await AlertDialog.ShowDialog<MemberRechargeDialog, MemberRechargeDialogResult>(option);
            if (result is null)
            {
                return;
            }

            // Refetches the card and recomputes the maximum so the recharged balance applies.
            await LoadCardPayInfo();
        });
    }


    public override Task Submit()
    {
        return Invoke(async () =>
        {
            // Missing, zero or negative amounts stop Submit before any verification.
            if (payAmount is null || payAmount.ToDecimal() <= 0)
            {
                throw new MessageException("请输入正确的支付金额！");
            }

            // Given the amount, the service reports whether member verification is needed. It also
            // outputs whether an operator permission check is needed and which password check to
            // apply.
            if (Service.CardPayNeedCheckPassword(payAmount.ToDecimal(), out var verifyPower, out var checkPassword))
            {
                // Failed or cancelled member verification ends Submit without paying.
                if (!await DALLALIN.RMS.POS.Cores.UIHelper.VerifyMemberAsset(AlertDialog, card!, checkPassword))
                {
                    return;
                }

                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // Marks the member as verified on the service, inside a loading indicator.
                    await Service.SetHasMemberChecked();
                });
            }

            // This check runs whenever verifyPower is set, whether or not member verification ran.
            if (verifyPower)
            {
                if (!await RightVerifyPower(PosOperateType.OPERATE_MEMBER_ASSET_STORED_VALUE_ORDER_PAYMENT))
                {
                    return;
                }
            }

            // The dialog neither pays nor closes itself. It passes the parsed amount, the current
            // staff and the card to OnSubmit, with Sender so the caller can reach this dialog.
            await OnSubmit!(new MemberCardPayEventArgs
            {
                Sender = this,
                PayAmount = payAmount.ToDecimal(),
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = LocalData.CurrentStaffName,
                Card = card!,
            });
        });
    }

    /// <summary>
    /// Root modal div holding header, body and footer in that order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
        builder.AddAttribute(2, "data-flag", "MemberCardPayDialog");
        builder.AddAttribute(3, CssScope);

        RenderHeader(builder);
        RenderBody(builder);
        RenderFooter(builder);

        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal__header");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<div class=\"m-modal__title\" {CssScope}>会员卡-消费</div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__close-btn");
        // The header close icon calls Close, as the cancel button does.
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(7, CssScope);
        builder.AddMarkupContent(8, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal__body");
        builder.AddAttribute(2, CssScope);

        // The card panel is skipped until the card has loaded.
        if (card is not null)
        {
            RenderCard(builder, card);
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-keypad-input m-keyboard-modal__keypad-input");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-keypad-input__content");
        builder.AddAttribute(8, CssScope);

        builder.OpenComponent<DallalinInput>(9);
        builder.AddComponentParameter(10, "Class", "m-keypad-input__dallalin-stepper");
        // The input is bounded from 0 to maxCanPayAmount, both passed as strings; the built-in
        // keyboard is disabled because the number keyboard below supplies keys.
        builder.AddComponentParameter(11, "Min", "0");
        builder.AddComponentParameter(12, "KeyBoardType", KeyBoardType.Null);
        builder.AddComponentParameter(13, "Max", maxCanPayAmount.ToString());
        builder.AddComponentParameter(14, "IsAutoFocus", true);
        builder.AddComponentParameter(15, "ShowClear", true);
        builder.AddComponentParameter(16, "InputType", DallalinInput.DallalinInputType.Decimal);
        builder.AddComponentParameter(17, "UseInputEvent", true);
        builder.AddComponentParameter(18, "Value", payAmount);
        // With UseInputEvent set, every keystroke stores the text and recomputes the shortfall.
        builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
        {
            payAmount = value;
            await PayAmountChanged();
        }));
        // Keeps the input reference used for focusing and selecting its text.
        builder.AddComponentReferenceCapture(20, reference => inputComp = (DallalinInput)reference);
        builder.CloseComponent();

        builder.CloseElement();

        // The shortfall shows only when the card cannot cover the order, a positive amount is
        // entered and something remains owed. Example: owed 320, maximum 200, entered 200 shows
        // 120.
        if (maxCanPayAmount < Service?.OrderLogic?.TotalObligationAmount
            && payAmount.ToDecimal() > 0
            && totalObligationAmount > 0)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-keypad-input__suffix");
            builder.AddAttribute(23, CssScope);

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "m-keypad-input__remain");
            builder.AddAttribute(26, CssScope);
            builder.AddMarkupContent(27, $"<label {CssScope}>还差</label>");
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, CssScope);
            builder.AddContent(30, totalObligationAmount);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();

        // On-screen keypad; OnBeforSendKey runs before each key it sends.
        builder.OpenComponent<NumberKeyboardCompForSystem>(31);
        builder.AddComponentParameter(32, "Class", "m-keyboard-modal__keyboard");
        builder.AddComponentParameter(33, "BeforSendKey", new Func<Task>(OnBeforSendKey));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderCard(RenderTreeBuilder builder, CardDetailVModel current)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "member-card");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<div class=\"member-card__avatar\" {CssScope}><img src=\"/images/common/user_avatar.png\" {CssScope}></div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "member-card__content");
        builder.AddAttribute(6, CssScope);

        // The mobile row appears only when a number exists. The eye icon flips ShowFullMobile on
        // the loaded card object to switch between the full and masked number.
        if (!current.Mobile.IsNullOrWhiteSpace())
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "member-card__mobile");
            builder.AddAttribute(9, CssScope);

            builder.OpenElement(10, "span");
            builder.AddAttribute(11, CssScope);
            builder.AddContent(12, current.ShowFullMobile ? current.Mobile : current.EncodeMobile);
            builder.CloseElement();

            builder.OpenElement(13, "i");
            builder.AddAttribute(14, "class", "iconfont " + (current.ShowFullMobile ? "icon-show" : "icon-hide"));
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                current.ShowFullMobile = !current.ShowFullMobile;
            }));
            builder.AddAttribute(16, CssScope);
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "member-card__details");
        builder.AddAttribute(19, CssScope);

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "member-card__field");
        builder.AddAttribute(22, CssScope);
        builder.AddMarkupContent(23, $"<label {CssScope}>余额:</label>");
        builder.OpenElement(24, "span");
        builder.AddAttribute(25, CssScope);
        builder.AddContent(26, current.TotalMoney);
        builder.CloseElement();

        // The tooltip splitting the balance into principal and gift money appears only when
        // ActualMoney is positive.
        if (current.ActualMoney > 0)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "member-card__tooltip");
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30, $"<i class=\"member-card__tooltip-target iconfont icon-question\" {CssScope}></i>");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "member-card__tooltip-content");
            builder.AddAttribute(33, CssScope);
            builder.OpenElement(34, "span");
            builder.AddAttribute(35, CssScope);
            builder.AddContent(36, $"本金:￥{current.Money}，赠储:￥{current.PresentMoney}");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The recharge button is offered only for stored-value cards.
        if (current.IsStored)
        {
            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "class", "m-btn m-btn--default m-btn--xs member-card__recharge-btn");
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CardRecharge));
            builder.AddAttribute(40, CssScope);
            builder.AddMarkupContent(41, "充值");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal__footer");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "button");
        builder.AddAttribute(7, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(9, CssScope);
        builder.AddMarkupContent(10, "取消");
        builder.CloseElement();

        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "class", "m-modal__btn m-modal__btn--primary");
        // The pay button runs Submit with its validation and checks.
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(14, CssScope);
        builder.AddMarkupContent(15, "支付");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}


/// <summary>
/// Payload given to OnSubmit; PayAmount is the parsed amount entered in the dialog, and Card is the
/// card loaded by the dialog.
/// </summary>
public class MemberCardPayEventArgs : BasePayEventArgs
{
    public Decimal PayAmount { get; set; }

    public MemberCardPayDialog Sender { get; set; } = null!;

    public CardDetailVModel Card { get; set; } = null!;
}
