/*
 * Draws the member panel on the checkout screen from the card held by the order logic in Settle,
 * and passes every member action up to the parent. OnInitializedAsync reads the card, the payment
 * type the score tile uses and whether the order offers member-price or member-day promotions.
 * SetParametersAsync recomputes the per-order tile states each time a Settle parameter arrives,
 * and BuildRenderTree draws only from those cached fields plus one live coupon check. Clicking a
 * tile raises OnOpeationClick with an OrderOpeationEventArg, so the parent does the work. The
 * component changes data itself only when it refreshes the card through
 * Settle.OnlyUpdateMemberCard, after first render or after the tag dialog closes with Yes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Member;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using PromoCode = DALLALIN.RMS.BusinessLogicCommon.Enums.PromotionCode;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class SettleMemberCardShowComp : BaseComponent
    {
        /// <summary>
        /// Supplies both the member card (OrderLogic.CardInfo) and the order-level checks. It must
        /// be set with a non-null OrderLogic before initialization, because the card is read from
        /// it without a null check.
        /// </summary>
        [Parameter] public ConsumptionService Settle { get; set; }

        /// <summary>
        /// Always re-read from Settle.OrderLogic.CardInfo after an update, so the panel shows the
        /// card the order logic holds rather than a separate copy.
        /// </summary>
        private CardDetailVModel card = null!;
        /// <summary>
        /// Stays null when no cached payment type matches the id below. In that case canScorePay is
        /// false and the score tile is drawn greyed out with no click action.
        /// </summary>
        private BiPaymentPatternInfo? scorePay;
        bool canUseMemberDayPromo;
        bool canUseMemberPricePromo;

        /// <summary>
        /// Number of coupon promotions already applied to the order. When it is above zero, it
        /// takes priority over the "available" tag on the coupon tile.
        /// </summary>
        private int useCouponCount = 0;

        private bool hasUsedMemberPriceActivity;
        private bool hasUsedMemberDayActivity;
        /// <summary>
        /// Three-way state read by the render code: 0 shows "未设置活动", 1 shows "不可参与", and any other
        /// value shows "可参与". The tag is shown only while the activity is unused.
        /// </summary>
        private int hasCanUseMemberPriceActivity;
        private int hasCanUseMemberDayActivity;

        CardLevelScoreCashOffsetConfig? scoreUseRule;
        private bool canScorePay;

        [Parameter]
        public EventCallback<OrderOpeationEventArg> OnOpeationClick { get; set; }

        protected override Task OnInitializedAsync()
        {
            // The two promotion checks below run once here, so adding or removing a MemberPrice or
            // MemberDay promotion later does not show or hide those tiles until the component is
            // created again.
            card = Settle.OrderLogic.CardInfo!;
            // The id is compared as given. The first cached payment type with that
            // PaymentPatternId becomes the argument sent with the score-pay event.
            scorePay = DataCache.Instance.PaymentTypes.FirstOrDefault(t => t.PaymentPatternId == 21);
            canUseMemberDayPromo = Settle?.OrderLogic?.TotalPromoActivites?.Any(t => t.PromoCode == PromoCode.MemberDay) == true;
            canUseMemberPricePromo = Settle?.OrderLogic?.TotalPromoActivites?.Any(t => t.PromoCode == PromoCode.MemberPrice) == true;
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// 初始化会员结账数据
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // The base call runs first so the parameter properties are assigned before the flags
            // below are derived from the incoming settle value.
            await base.SetParametersAsync(parameters);

            // Runs only when this parameter set includes Settle. Otherwise every flag keeps its
            // value from the previous pass.
            if (parameters.TryGetValue<ConsumptionService>("Settle", out var settle))
            {
                try
                {
                    useCouponCount = settle.OrderLogic.HasUsedCouponPromo();

                    hasUsedMemberPriceActivity = settle?.OrderLogic?.HasUseMemberPriceActivity() ?? false;
                    hasUsedMemberDayActivity = settle?.OrderLogic?.HasUseMemberDayActivity() ?? false;
                    hasCanUseMemberPriceActivity = settle?.OrderLogic?.HasCanUsedMemberPriceActivity() ?? 0;
                    hasCanUseMemberDayActivity = settle?.OrderLogic?.HasCanUsedMemberDayActivity() ?? 0;

                    scoreUseRule = DataCache.Instance.GetScoreUseRuleByLevelId(card.LevelId);
                    // Score pay is offered only when the payment type exists and the order logic
                    // allows a positive deduction for the card's whole score under its level rule.
                    // For example, a deduction of 0 because the score is below the rule's
                    // threshold leaves the tile greyed out.
                    canScorePay = scorePay != null && settle.OrderLogic.GetScoreDeductAmount(card, card.Score, scoreUseRule) > 0;
                }
                catch (Exception ex)
                {
                    LogUtil.Error("会员结账数据初始化错误", ex);
                }
            }
        }

        /// <summary>
        /// The first paint uses the card already held by the order. The member is fetched again
        /// once, after that first render, so the figures catch up without blocking the initial
        /// display.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await RefreshMemberInfo();
            }
        }

        /// <summary>
        /// With no argument, the card is fetched again by its CardId. A null result leaves card
        /// unchanged, yet the panel still re-renders. A passed-in card skips the fetch. Only card
        /// is refreshed here: canScorePay, useCouponCount and the activity flags change only in
        /// SetParametersAsync.
        /// </summary>
        public async Task RefreshMemberInfo(CardDetailVModel? newCard = null)
        {
            await Invoke(async () =>
            {
                if (newCard == null) // 重新查询
                {
                    var c = await new MemberApi().GetMemberCardById(card!.CardId);
                    if (c != null)
                    {
                        await Settle.OnlyUpdateMemberCard(c);
                        card = Settle.OrderLogic.CardInfo!;
                    }
                }
                else // 用传进来的
                {
                    await Settle.OnlyUpdateMemberCard(newCard);
                    card = Settle.OrderLogic.CardInfo!;
                }

                // Called inside the callback so the re-render follows the update on both branches.
                StateHasChanged();
            }, null, null);
        }

        /// <summary>
        /// Wired to the score tile only while canScorePay is true. It sends the cached payment
        /// type, so the parent can start a payment of that type.
        /// </summary>
        private Task OnScorePay()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.Pay,
                Arg = scorePay
            });
        }

        /// <summary>
        /// This and the handlers below carry no data besides the event type. The parent reads the
        /// member and order state it already holds.
        /// </summary>
        private Task UseCoupon()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.UseCoupon
            });
        }

        private Task MemberDetail()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.MemberDetail
            });
        }

        /// <summary>
        /// One event type covers both applying and removing. The tile shows which case applies
        /// through its "selected" class, driven by hasUsedMemberPriceActivity.
        /// </summary>
        private Task HandleUseMemberPrice()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.UseOrCancelMemberPrice
            });
        }

        private Task HandleUseMemberDay()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.UseOrCancelMemberDay
            });
        }

        private Task MemberRecharge()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.MemberRecharge
            });
        }

        private Task MemberEquitiesCard()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.MemberEquitiesCard
            });
        }

        private Task MemberBuyCouponPackage()
        {
            return OnOpeationClick.InvokeAsync(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.MemberBuyCouponPackage
            });
        }

        /// <summary>
        /// 打开标签管理弹窗
        /// </summary>
        private async Task OnManageTags()
        {
            // Guards against opening the dialog before a card exists, because the title and both
            // parameters come from it.
            if (card == null) return;

            // The dictionary keys are matched by name against the dialog's parameters, so they
            // must keep the spellings MemberId and CardId.
            var option = new DialogCompOption
            {
                Title = $"管理标签 - {card.MemberName}",
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["MemberId"] = card.MemberId,
                    ["CardId"] = card.CardId
                }
            };

            var result = await AlertDialog.ShowDialog<DALLALIN.RMS.POS.Pages.Member.MemberTagManageDialog, BootstrapBlazor.Components.DialogResult>(option);
            // Only a Yes result re-fetches the member, so tag changes made in the dialog appear on
            // the panel. Any other result leaves the panel as it is.
            if (result == BootstrapBlazor.Components.DialogResult.Yes)
            {
                // 刷新会员信息显示
                await RefreshMemberInfo();
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per call site, so Blazor's diff can match nodes between
        /// renders. Each new node needs its own unused number rather than a shifted one. With no
        /// card, only the empty outer div is rendered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "member-card");
            if (card != null)
            {
                // 左侧：会员信息
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "member-card__left");

                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", "member-card__type-tag");
                builder.AddMarkupContent(6, "<img src=\"/images/member/member_vip.png\" alt>");
                builder.OpenElement(7, "span");
                builder.AddContent(8, card.CardTypeName);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "member-card__user");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "member-card__user-name");
                builder.AddContent(13, card.MemberName);
                builder.CloseElement();
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "member-card__user-level-tag");
                builder.AddContent(16, card.LevelName);
                builder.CloseElement();
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "member-card__user-detail");
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MemberDetail));
                builder.AddMarkupContent(20, "<span>详情</span><i class=\"iconfont icon-deposit-link\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "member-card__user-info");
                // The phone row is skipped entirely when the mobile is empty or whitespace, which
                // also hides the show/hide toggle.
                if (!StringExtend.IsNullOrWhiteSpace(card.Mobile))
                {
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "member-card__phone");
                    builder.AddMarkupContent(25, "<i class=\"iconfont icon-phone\"></i>");
                    builder.OpenElement(26, "span");
                    builder.AddAttribute(27, "class", "member-card__phone-text");
                    // The masked EncodeMobile is shown by default. The toggle below switches to
                    // the full Mobile.
                    if (!card.ShowFullMobile)
                    {
                        builder.AddContent(28, card.EncodeMobile);
                    }
                    else
                    {
                        builder.AddContent(29, card.Mobile);
                    }
                    builder.CloseElement();
                    builder.OpenElement(30, "i");
                    builder.AddAttribute(31, "class", "iconfont " + (card.ShowFullMobile ? "icon-show" : "icon-hide"));
                    // The flag is flipped on the card object itself. The callback is bound to this
                    // component, so the click re-renders the panel with the other text and icon.
                    builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { card.ShowFullMobile = !card.ShowFullMobile; }));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // The birthday text reads as the Gregorian date followed by the Chinese-calendar
                // date in parentheses.
                if (card.IsVialidBirday)
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "member-card__birthday");
                    builder.AddMarkupContent(35, "<i class=\"iconfont icon-shengri\"></i>");
                    builder.OpenElement(36, "span");
                    builder.AddAttribute(37, "class", "member-card__birthday-text");
                    builder.AddContent(38, card.GregorianCalendarBirthdayStr);
                    builder.AddContent(39, "(");
                    builder.AddContent(40, card.ChineseCalendarBirthdayStr);
                    builder.AddContent(41, ")");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                // 标签
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "member-card__tags");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "member-card__tag");
                builder.AddMarkupContent(46, "<span>充值</span>");
                builder.OpenElement(47, "span");
                builder.AddContent(48, card.RechargeAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "member-card__tag");
                builder.AddMarkupContent(51, "<span>消费</span>");
                builder.OpenElement(52, "span");
                builder.AddContent(53, card.ConsumeTimes);
                builder.AddMarkupContent(54, "次");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "member-card__tag");
                builder.AddMarkupContent(57, "<span>消费</span>");
                builder.OpenElement(58, "span");
                builder.AddContent(59, card.ConsumeAmount);
                builder.CloseElement();
                builder.CloseElement();
                // Each tag reuses sequence numbers 60–62 inside the loop, which Blazor allows.
                // Without keys, tags are diffed by position.
                if (!IEnumerableExtend.IsNullOrEmpty<string>(card.Tags))
                {
                    foreach (var tag in card.Tags)
                    {
                        builder.OpenElement(60, "div");
                        builder.AddAttribute(61, "class", "member-card__tag");
                        builder.AddContent(62, tag);
                        builder.CloseElement();
                    }
                }
                // The "+" tile sits after all member tags and opens the tag-management dialog.
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "member-card__tag");
                builder.AddAttribute(65, "style", "cursor: pointer;");
                builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnManageTags));
                builder.AddContent(67, "+");
                builder.CloseElement();
                builder.CloseElement();

                // 余额、票券、积分
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "member-card__nums");

                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "member-card__nums-item");
                builder.AddMarkupContent(72, "<span class=\"member-card__nums-text\">余额</span>");
                // A help icon opens a popover that splits the balance into principal (Money) and
                // gift funds (PresentMoney). For example, Money 100 and PresentMoney 20 show
                // "本金:￥100，赠储:￥20", while the number beside it is ActualMoney.
                builder.OpenComponent<BootstrapBlazor.Components.Popover>(73);
                builder.AddComponentParameter(74, "Placement", BootstrapBlazor.Components.Placement.Bottom);
                builder.AddComponentParameter(75, "Title", "余额");
                builder.AddComponentParameter(76, "CustomClass", "m-bs-popover m-bs-popover--custom");
                builder.AddComponentParameter(77, "IsHtml", true);
                // The child content is the icon that triggers the popover. The Template is what
                // shows inside it. IsHtml is set so that template renders as markup rather than
                // plain text.
                builder.AddComponentParameter(78, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddMarkupContent(79, "<i class=\"iconfont icon-question\"></i>");
                }));
                builder.AddComponentParameter(80, "Template", (RenderFragment)(templateBuilder =>
                {
                    templateBuilder.OpenElement(81, "span");
                    templateBuilder.AddAttribute(82, "class", "popover-text");
                    templateBuilder.AddContent(83, $"本金:￥{card.Money}，赠储:￥{card.PresentMoney}");
                    templateBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.OpenElement(84, "span");
                builder.AddAttribute(85, "class", "member-card__nums-number");
                builder.AddContent(86, $"{card.ActualMoney}");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "member-card__nums-item");
                builder.AddMarkupContent(89, "<span class=\"member-card__nums-text\">票券</span>");
                builder.OpenElement(90, "span");
                builder.AddAttribute(91, "class", "member-card__nums-number");
                builder.AddContent(92, $"{card.CouponCount}");
                builder.AddMarkupContent(93, "张");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(94, "div");
                builder.AddAttribute(95, "class", "member-card__nums-item");
                builder.AddMarkupContent(96, "<span class=\"member-card__nums-text\">积分</span>");
                builder.OpenElement(97, "span");
                builder.AddAttribute(98, "class", "member-card__nums-number");
                // The general format with no explicit precision adds no group separators, so a
                // score of 12000 shows as 12000.
                builder.AddContent(99, card.Score.ToString("g0"));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                // 右侧：操作
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "member-card__control");
                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "card-operate");

                builder.OpenElement(104, "div");
                builder.AddAttribute(105, "class", "card-operate__item");
                builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UseCoupon));
                builder.AddMarkupContent(107, "<img class=\"card-operate__item-img\" src=\"images/member/pay/coupon.png\" alt><span class=\"card-operate__item-text\">优惠券</span>");
                // A count of used coupons wins over availability. HasCanUseCouponPromo is called
                // during every render instead of being cached, unlike the other tile states.
                if (useCouponCount > 0)
                {
                    builder.OpenElement(108, "span");
                    builder.AddAttribute(109, "class", "card-operate__item-tag card-operate__item-tag--color-gray");
                    builder.AddMarkupContent(110, "已使用");
                    builder.AddContent(111, useCouponCount);
                    builder.CloseElement();
                }
                else if (Settle.OrderLogic.HasCanUseCouponPromo())
                {
                    builder.AddMarkupContent(112, "<span class=\"card-operate__item-tag\">可使用</span>");
                }
                builder.CloseElement();

                // The member-price tile exists only when the order offered a MemberPrice promotion
                // at initialization. Once it is used, the tile is marked selected and carries no
                // status tag.
                if (canUseMemberPricePromo)
                {
                    builder.OpenElement(113, "div");
                    builder.AddAttribute(114, "class", "card-operate__item " + (hasUsedMemberPriceActivity ? "selected" : ""));
                    builder.AddAttribute(115, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleUseMemberPrice));
                    builder.AddMarkupContent(116, "<img class=\"card-operate__item-img\" src=\"images/member/pay/member_price.png\" alt><span class=\"card-operate__item-text\">会员价</span>");
                    if (!hasUsedMemberPriceActivity)
                    {
                        if (hasCanUseMemberPriceActivity == 0)
                        {
                            builder.AddMarkupContent(117, "<span class=\"card-operate__item-tag card-operate__item-tag--color-gray\">未设置活动</span>");
                        }
                        else if (hasCanUseMemberPriceActivity == 1)
                        {
                            builder.AddMarkupContent(118, "<span class=\"card-operate__item-tag card-operate__item-tag--color-gray\">不可参与</span>");
                        }
                        else
                        {
                            builder.AddMarkupContent(119, "<span class=\"card-operate__item-tag\">可参与</span>");
                        }
                    }
                    builder.CloseElement();
                }

                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "card-operate__item");
                // When score pay is not allowed, a null delegate is passed, so the click does
                // nothing while the tile still shows "不可抵扣".
                builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, canScorePay ? new Func<Task>(OnScorePay) : null));
                builder.AddMarkupContent(123, "<img class=\"card-operate__item-img\" src=\"images/member/pay/point.png\" alt><span class=\"card-operate__item-text\">积分抵现</span>");
                if (canScorePay)
                {
                    builder.AddMarkupContent(124, "<span class=\"card-operate__item-tag\">可抵扣</span>");
                }
                else
                {
                    builder.AddMarkupContent(125, "<span class=\"card-operate__item-tag card-operate__item-tag--color-gray\">不可抵扣</span>");
                }
                builder.CloseElement();

                // The member-day tile follows the same pattern as the member-price tile, using its
                // own flags and event type.
                if (canUseMemberDayPromo)
                {
                    builder.OpenElement(126, "div");
                    builder.AddAttribute(127, "class", "card-operate__item " + (hasUsedMemberDayActivity ? "selected" : ""));
                    builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleUseMemberDay));
                    builder.AddMarkupContent(129, "<img class=\"card-operate__item-img\" src=\"images/member/pay/discount_day.png\" alt><span class=\"card-operate__item-text\">会员日优惠</span>");
                    if (!hasUsedMemberDayActivity)
                    {
                        if (hasCanUseMemberDayActivity == 0)
                        {
                            builder.AddMarkupContent(130, "<span class=\"card-operate__item-tag card-operate__item-tag--color-gray\">未设置活动</span>");
                        }
                        else if (hasCanUseMemberDayActivity == 1)
                        {
                            builder.AddMarkupContent(131, "<span class=\"card-operate__item-tag card-operate__item-tag--color-gray\">不可参与</span>");
                        }
                        else
                        {
                            builder.AddMarkupContent(132, "<span class=\"card-operate__item-tag\">可参与</span>");
                        }
                    }
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
