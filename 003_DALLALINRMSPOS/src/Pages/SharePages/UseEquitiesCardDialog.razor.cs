/*
 * Shows a dialog where a member's paid equity cards are listed and the promotions tied to the
 * chosen card are applied to or removed from the current consumption. On start it loads all
 * equity-card promotions from AmountLogic and preselects a card: the one already applied to the
 * consumption, or else the only card if it is valid. It then counts each valid card's promotions
 * and usable promotions, and that count drives the card order. Clicking a promotion goes through
 * the OnCancelUseActivity or OnUseActivity callback, and any non-null logic they return replaces
 * AmountLogic. Buying a card reloads the member card, hands it to RefreshCardInfo and sorts the
 * cards again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;


namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// 使用会员权益卡
/// </summary>
public class UseEquitiesCardDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Added as a valueless attribute on the dialog's elements and inside its markup strings so the
    /// component's scoped style rules match them; any new element or markup string needs it too or
    /// it renders unstyled.
    /// </summary>
    private const string CssScope = "b-sua66josd4";

    /// <summary>
    /// Supplies EquitiesCards and EquitiesCardCount for the list and is dereferenced without a null
    /// check in init and render, so it must be set; after a successful purchase it is replaced by
    /// the card reloaded from MemberApi.
    /// </summary>
    [Parameter] 
    public CardDetailVModel CurrentMemberCard { get; set; }
    /// <summary>
    /// Source of promotions, used-state and the consumption's current card id; replaced whenever a
    /// use or cancel callback returns a non-null logic, so later checks and renders read the newest
    /// one.
    /// </summary>
    [Parameter] 
    public ConsumptionLogic AmountLogic { get; set; }
    /// <summary>
    /// Receives the selected card and a promotion id to apply that promotion; a null result keeps
    /// the current AmountLogic.
    /// </summary>
    [Parameter] 
    public Func<MemberEquitiesCardVModel, long, Task<ConsumptionLogic>> OnUseActivity { get; set; }
    /// <summary>
    /// Receives the id of a promotion that is already used; a non-null result replaces AmountLogic.
    /// </summary>
    [Parameter] 
    public Func<long, Task<ConsumptionLogic>> OnCancelUseActivity { get; set; }
    /// <summary>
    /// When left null, the cancel button does nothing and the dialog stays open.
    /// </summary>
    [Parameter] 
    public Func<Task> OnCancelEquitiesCard { get; set; }
    /// <summary>
    /// Called with the reloaded member card after a purchase, before the selection and sort are
    /// redone; it is invoked without a null check, so it must be set whenever a purchase can
    /// succeed.
    /// </summary>
    [Parameter] 
    public Func<CardDetailVModel, Task> RefreshCardInfo { get; set; }
    
    /// <summary>
    /// 当前权益卡可用的促销活动
    /// </summary>
    private List<PromoBaseVModel> promoActivities = new ();
    
    /// <summary>
    /// 所有权益卡的促销活动
    /// </summary>
    private List<PromoBaseVModel> allPromoActivities = new();

    /// <summary>
    /// Maps an equity card id to (total promotions of that card, promotions usable right now). Only
    /// unexpired, effective cards get an entry; others render as 0 of 0 and are styled disabled.
    /// Entries are overwritten on each sort but never removed.
    /// </summary>
    private Dictionary<long, Tuple<int, int>> equitiesCardActivityInfoMap = new();

    /// <summary>
    /// Display order of the cards, rebuilt only by EquitiesCardSort; the render loop reads this
    /// list, not CurrentMemberCard.EquitiesCards, so card changes show only after a sort.
    /// </summary>
    private List<MemberEquitiesCardVModel> equitiesCardVModels = new();
    /// <summary>
    /// Zero means no card is selected; OnSelectedCard compares against it to ignore a click on the
    /// card that is already selected.
    /// </summary>
    private long selectedEquitiesCardId = 0L;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(async () =>
        {
            // Falls back to an empty list so the filtering in EquitiesCardSort never runs over
            // null.
            allPromoActivities = AmountLogic.GetEquitiesCardPromoActivities() ?? new List<PromoBaseVModel>();

            // The consumption already carries an equity card: it is preselected only if it is
            // still unexpired and effective, otherwise the lookup yields null and OnSelectedCard
            // leaves nothing selected.
            if (AmountLogic.Consumption.EquitiesCardId > 0)
            {
                var card = CurrentMemberCard.EquitiesCards?.FirstOrDefault(t => t.EquitiesCardId == AmountLogic.Consumption.EquitiesCardId && t.IsExpire == false && t.IsEffect);
                
                await OnSelectedCard(card);
            }
            else if (CurrentMemberCard.EquitiesCards?.Count == 1)
            {
                // A member with exactly one card gets it preselected when it is valid, so that
                // card's promotions show at once without a click.
                var equitiesCard = CurrentMemberCard.EquitiesCards?.FirstOrDefault();

                if (equitiesCard != null && equitiesCard.IsExpire == false && equitiesCard.IsEffect)
                {
                    await OnSelectedCard(equitiesCard);
                }
            }

            // Counting and ordering run here and again only after a purchase, so applying or
            // cancelling a promotion does not refresh the per-card counts shown in the card list.
            EquitiesCardSort();
        });
    }

    /// <summary>
    /// Counts, for every valid card, its promotions and how many could be applied now, then orders
    /// cards valid-first and by usable count descending. Example: A expired with 5 promotions, B
    /// valid with 3 of which 1 usable, C valid with 2 both usable gives C, B, A; A gets no map
    /// entry and shows 0 of 0. LINQ ordering is stable, so ties keep the member card's own order.
    /// </summary>
    private void EquitiesCardSort()
    {
        // EquitiesCards may be null, so an empty list stands in for it, as in OnInitializedAsync.
        foreach (var card in CurrentMemberCard.EquitiesCards ?? new List<MemberEquitiesCardVModel>())
        {
            // Expired or not yet effective cards are skipped, so they get no map entry and fall to
            // the end of the order.
            if (card.IsExpire == false && card.IsEffect)
            {
                // Where is lazy, so Count and the loop below each filter allPromoActivities again.
                var cardPromos = allPromoActivities.Where(t => t.EquitiesCardId == card.EquitiesCardId);
                
                var promoCount = cardPromos.Count();
                
                var canUsePromoCount = 0;

                foreach (var activity in cardPromos)
                {
                    // A promotion already applied to the consumption stays not usable here, so the
                    // usable count excludes it. Example: 3 promotions, one applied and one
                    // rejected by the check, stores (3, 1).
                    var isUsed = AmountLogic.IsPromoActivityUsed(activity.Id);
                    var canUse = false;
                    var notUseReason = string.Empty;
                    if (true != isUsed)
                    {
                        // The check is handed the result of DeepClone rather than AmountLogic, so
                        // it runs against that clone instead of the logic the dialog reads.
                        var tmpLogic = AmountLogic.DeepClone();

                        // The promotion is looked up by id among the clone's TotalPromoActivites,
                        // so the check gets the clone's own instance.
                        var basePromo = tmpLogic.TotalPromoActivites.FirstOrDefault(t => t.Id == activity.Id);

                        // 检测是否活动有冲突的
                        ConsumptionLogic.CheckCanUsePlusActivityPromo(tmpLogic, card, basePromo, ref notUseReason);

                        // Only the reason decides usability: an empty or whitespace reason means
                        // usable; the check's return value is not read.
                        canUse = notUseReason.IsNullOrWhiteSpace();
                    }

                    if (canUse)
                    {
                        canUsePromoCount++;
                    }
                }

                // The indexer overwrites an existing entry, so sorting again after a purchase
                // replaces counts instead of failing on a duplicate key.
                equitiesCardActivityInfoMap[card.EquitiesCardId] = new Tuple<int, int>(promoCount, canUsePromoCount);
            }
        }

        // Valid cards (key 1) come before expired or not yet effective ones (key 0); within each
        // group, cards with more usable promotions come first, and cards without an entry count as
        // 0.
        equitiesCardVModels = (CurrentMemberCard.EquitiesCards ?? new List<MemberEquitiesCardVModel>()).OrderByDescending(t => t.IsExpire == false && t.IsEffect ? 1 : 0).ThenByDescending(t => equitiesCardActivityInfoMap.TryGetValue(t.EquitiesCardId, out var info) ? info.Item2 : 0).ToList();
    }

    /// <summary>
    /// 使用权益卡
    /// </summary>
    private async Task OnSelectedCard(MemberEquitiesCardVModel card)
    {
        // Null arrives when the init lookup finds no valid card or a reloaded member card has no
        // cards; the current selection is kept.
        if (card == null)
        {
            return;
        }

        // Expired cards only raise a message; IsEffect is not tested here, so a click still
        // selects a card that is not yet in effect and lists its promotions.
        if (card.IsExpire)
        {
            await AlertDialog.ShowInfoMessage("权益卡已过期");
            return;
        }

        var selectedId = card?.EquitiesCardId ?? 0;

        // Clicking the selected card again does nothing, so a click never clears the selection.
        if (selectedEquitiesCardId == selectedId)
        {
            return;
        }

        selectedEquitiesCardId = selectedId;

        // Filters the promotions freshly from the current AmountLogic rather than from
        // allPromoActivities, so a replaced logic is reflected.
        promoActivities = (AmountLogic.GetEquitiesCardPromoActivities() ?? new List<PromoBaseVModel>()).Where(t => t.EquitiesCardId == selectedEquitiesCardId).ToList();

        await Task.CompletedTask;
    }

    /// <summary>
    /// Opens the detail dialog with the promotion passed as its PromoActivity parameter; the dialog
    /// result is not used.
    /// </summary>
    private async Task ShowPromoActivityDetail(PromoBaseVModel promo)
    {
        var opt = new DialogCompOption
        {
            Title = "活动详情",
            IsKeyboard = true,
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                ["PromoActivity"] = promo
            }
        };

        await AlertDialog.ShowDialog<PromoActivityDetailDialog, DialogResult>(opt);
    }

    /// <summary>
    /// Toggles one promotion of the selected card: a used one is cancelled, an unused one is
    /// applied only if the check on the live logic passes.
    /// </summary>
    private async Task UseActivity(PromoBaseVModel activity)
    {
        await Invoke(async () =>
        {
            // With no selection (id 0) or a card missing from the member card, the click does
            // nothing.
            var card = CurrentMemberCard.EquitiesCards?.FirstOrDefault(t => t.EquitiesCardId == selectedEquitiesCardId);

            if (card == null)
            {
                return;
            }

            if (AmountLogic.IsPromoActivityUsed(activity.Id))
            {
                // No explicit StateHasChanged here; the handler is wired through
                // EventCallback.Factory with this as receiver, and such callbacks re-render the
                // component after the handler completes.
                var tmpLogic = await OnCancelUseActivity(activity.Id);

                if (tmpLogic != null)
                {
                    AmountLogic = tmpLogic;
                }
            }
            else
            {
                // The reason from this check is not shown; a failed check makes the click do
                // nothing, since the list already displays the reason.
                string notUseReason = null;

                // Instance overload taking the promotion id, called on AmountLogic itself, unlike
                // the static checks in the sort and render, which receive a clone.
                if (AmountLogic.CheckCanUsePlusActivityPromo(activity.Id, card, ref notUseReason))
                {
                    // 使用促销活动
                    var tmpLogic = await OnUseActivity(card, activity.Id);

                    // A null result from the callback keeps the previous logic.
                    if (tmpLogic != null)
                    {
                        AmountLogic = tmpLogic;
                    }

                    StateHasChanged();
                }
            }
        });
    }

    /// <summary>
    /// Closes the dialog only after the callback finishes; the button is disabled while the
    /// consumption has no equity card.
    /// </summary>
    private async Task CancelEquitiesCard()
    {
        await Invoke(async () =>
        {
            if (OnCancelEquitiesCard != null)
            {
                await OnCancelEquitiesCard();

                await Close();
            }
        });
    }

    /// <summary>
    /// Opens the purchase dialog; only a Yes result reloads the member card, refreshes the caller,
    /// selects a card if none was selected and rebuilds the card order.
    /// </summary>
    private async Task BuyEquitiesCard()
    {
        await Invoke(async () =>
        {
            var opt = new DialogCompOption
            {
                Title = "购买权益卡充值",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["CurrentMemberCard"] = CurrentMemberCard
                }
            };

            var ret = await AlertDialog.ShowDialog<Pages.Member.EquitiesCard.MemberBuyEquitiesCardDialog, DialogResult>(opt);

            if (ret == DialogResult.Yes)
            {
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // A null reload leaves the member card, selection and list unchanged.
                    var tmpCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);

                    if (tmpCard != null)
                    {
                        CurrentMemberCard = tmpCard;

                        // The caller is refreshed before the selection is redone, so it sees the
                        // reloaded card first.
                        await RefreshCardInfo(CurrentMemberCard);

                        // With nothing selected, the first card of the reloaded list is tried; if
                        // it is expired the user gets the expired message and nothing is selected.
                        if (selectedEquitiesCardId == 0)
                        {
                            await OnSelectedCard(tmpCard.EquitiesCards?.FirstOrDefault());
                        }

                        // Re-sorting is what makes a newly bought card appear, because the list
                        // renders from equitiesCardVModels.
                        EquitiesCardSort();
                        StateHasChanged();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Measures display width with CJK ideographs counted as 2 and all other chars as 1. Example:
    /// four ideographs followed by "abc" give 4 × 2 + 3 = 11. Null or empty gives 0.
    /// </summary>
    private int CalculateChineseLength(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return 0;
        }

        int count = 0;
        foreach (char c in str)
        {
            // 汉字
            if (IsChineseChar(c))
            {
                count += 2;
            }
            else
            {
                count++;
            }
        }
        return count;
    }

    private bool IsChineseChar(char c)
    {
        //  大概范围
        return c >= '\u4e00' && c <= '\u9fa5';
    }

    /// <summary>
    /// Hand-built render tree; each sequence number is a fixed constant tied to its source
    /// position, and Blazor's diffing relies on that. Repeated numbers inside loops are expected,
    /// but new elements need their own new constants, never computed values.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal equities-modal");
        builder.AddAttribute(2, "data-flag", "UseEquitiesCardDialog");
        builder.AddAttribute(3, CssScope);

        // 标题栏
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>使用付费权益卡</div> ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // The header close icon and the footer close button both call Close.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, " ");

        // 内容
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body equities-modal__body");
        builder.AddAttribute(16, CssScope);

        // Emptiness is judged by EquitiesCardCount, not by the list, so a nonzero count with an
        // empty list shows the layout with no cards.
        if (CurrentMemberCard.EquitiesCardCount == 0)
        {
            builder.AddMarkupContent(17, $"<div class=\"m-modal__empty m-modal__empty\" {CssScope}><div class=\"m-modal__empty-text\" {CssScope}>当前没有权益卡</div></div>");
        }
        else
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "content-layout");
            builder.AddAttribute(20, CssScope);

            // 权益卡列表
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "content-layout__header");
            builder.AddAttribute(23, CssScope);
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "card-list j-mouse-x-scroll j-wheel-x-scroll");
            builder.AddAttribute(26, CssScope);

            foreach (var card in equitiesCardVModels ?? new List<MemberEquitiesCardVModel>())
            {
                // Cards without a map entry leave activityInfo null, so both counts fall back to 0
                // below.
                equitiesCardActivityInfoMap.TryGetValue(card.EquitiesCardId, out var activityInfo);
                // Disabled styling depends on the total count, not the usable count, so a card
                // whose promotions are all blocked still looks enabled.
                var noActivity = (activityInfo?.Item1 ?? 0) == 0;
                var isSelected = selectedEquitiesCardId == card.EquitiesCardId;

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", $"card-item {(isSelected ? "selected" : "")} {(noActivity ? "disabled" : "")}");
                // The disabled class does not block clicks; OnSelectedCard itself rejects expired
                // cards. The foreach variable is fresh per iteration, so each lambda captures its
                // own card.
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectedCard(card)));
                builder.AddAttribute(30, CssScope);

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "card-item__top");
                builder.AddAttribute(33, CssScope);

                if (isSelected)
                {
                    builder.OpenElement(34, "div");
                    builder.AddAttribute(35, "class", "card-item__tag");
                    builder.AddAttribute(36, CssScope);
                    // A selected card with no promotions says it has no usable activity instead of
                    // marking it as the current choice.
                    if (noActivity)
                    {
                        builder.AddMarkupContent(37, "暂无可用活动 ");
                    }
                    else
                    {
                        builder.AddMarkupContent(38, "当前选择 ");
                    }
                    builder.CloseElement();
                }
                else if (noActivity)
                {
                    builder.AddMarkupContent(39, $"<div class=\"card-item__tag\" {CssScope}> 暂无可用活动 </div>");
                }

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "card-item__card-name");
                builder.AddAttribute(42, CssScope);
                builder.AddContent(43, card.EquitiesName);
                builder.CloseElement();
                builder.AddMarkupContent(44, " ");

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "card-item__card-date");
                builder.AddAttribute(47, CssScope);
                builder.AddMarkupContent(48, $"<span class=\"card-item__card-date-label\" {CssScope}>有效期：</span> ");
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, CssScope);
                builder.AddContent(51, card.BeginDate.ToDateHHmmssString());
                builder.AddMarkupContent(52, " 至 ");
                builder.AddContent(53, card.EndDate.ToDateHHmmssString());
                // Both markers can appear together when a card is flagged expired and not
                // effective.
                if (card.IsExpire)
                {
                    builder.AddMarkupContent(54, "(已过期) ");
                }
                if (!card.IsEffect)
                {
                    builder.AddMarkupContent(55, "(未生效) ");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(56, " ");

                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "card-item__bottom");
                builder.AddAttribute(59, CssScope);
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "card-item__card-tip");
                builder.AddAttribute(62, CssScope);
                builder.AddMarkupContent(63, "共可享");
                // These counts come from the last sort, so they can lag behind promotions applied
                // since.
                builder.AddContent(64, activityInfo?.Item1 ?? 0);
                builder.AddMarkupContent(65, "个促销活动，当前可参与");
                builder.AddContent(66, activityInfo?.Item2 ?? 0);
                builder.AddMarkupContent(67, "个");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            // The divider shows only under the same condition as the promotion list below, so it
            // never separates the cards from an empty area.
            if (!promoActivities.IsNullOrEmpty())
            {
                builder.AddMarkupContent(68, $"<div class=\"content-layout__divider\" {CssScope}></div>");
            }

            // 促销活动列表
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "content-layout__body");
            builder.AddAttribute(71, CssScope);

            if (!promoActivities.IsNullOrEmpty())
            {
                // The promotion list is non-empty only after a card was selected, which is what
                // this lookup relies on.
                var selectedCard = CurrentMemberCard.EquitiesCards?.FirstOrDefault(t => t.EquitiesCardId == selectedEquitiesCardId);

                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "activity-list");
                builder.AddAttribute(74, CssScope);

                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "activity-list__title");
                builder.AddAttribute(77, CssScope);
                builder.OpenElement(78, "span");
                builder.AddAttribute(79, CssScope);
                builder.AddMarkupContent(80, "请选择【");
                builder.AddContent(81, selectedCard.EquitiesName);
                builder.AddMarkupContent(82, "】促销活动权益：");
                builder.CloseElement();
                builder.AddMarkupContent(83, " ");
                builder.OpenElement(84, "span");
                builder.AddAttribute(85, CssScope);
                builder.AddMarkupContent(86, "已选");
                // Counts applied promotions that belong to this card: consumption promotions whose
                // ActivityId matches a listed promotion. Example: 4 applied, 2 of them listed
                // here, shows 2.
                builder.AddContent(87, AmountLogic.ConsumptionPromos.Count(t => promoActivities.Exists(m => m.Id == t.ActivityId)));
                builder.AddMarkupContent(88, "个");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(89, " ");

                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "activity-list__content");
                builder.AddAttribute(92, CssScope);
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "promo-activities");
                builder.AddAttribute(95, CssScope);

                foreach (var activity in promoActivities)
                {
                    var basePromoActivity = activity as PromoBaseActivityDataVModel;
                    var isUsed = AmountLogic.IsPromoActivityUsed(activity.Id);
                    var canUse = false;
                    var notUseReason = string.Empty;
                    // The same clone-based check as in the sort, repeated each render, so the
                    // promotion list follows the latest AmountLogic even while the card counts
                    // lag.
                    if (!isUsed)
                    {
                        var tmpLogic = AmountLogic.DeepClone();

                        var basePromo = tmpLogic.TotalPromoActivites.FirstOrDefault(t => t.Id == activity.Id);

                        ConsumptionLogic.CheckCanUsePlusActivityPromo(tmpLogic, selectedCard, basePromo, ref notUseReason);

                        canUse = notUseReason.IsNullOrWhiteSpace();
                    }

                    builder.OpenElement(96, "div");
                    // Only promotions that are neither usable nor used are disabled; used ones
                    // stay clickable so they can be cancelled.
                    builder.AddAttribute(97, "class", $"promo-activity {(!canUse && !isUsed ? "disabled" : "")}");
                    builder.AddAttribute(98, CssScope);

                    builder.OpenElement(99, "div");
                    builder.AddAttribute(100, "class", "promo-activity__tags");
                    builder.AddAttribute(101, CssScope);
                    builder.OpenElement(102, "div");
                    builder.AddAttribute(103, "class", "promo-activity__tag");
                    builder.AddAttribute(104, CssScope);
                    builder.AddContent(105, activity.GetPromotionTypeName());
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(106, " ");

                    builder.OpenElement(107, "div");
                    builder.AddAttribute(108, "class", $"promo-activity__body {(isUsed ? "selected" : "")}");
                    builder.AddAttribute(109, CssScope);

                    builder.OpenElement(110, "div");
                    builder.AddAttribute(111, "class", "promo-activity__content");
                    // The click target is the content block only; the footer is its sibling, so
                    // the details link does not toggle the promotion.
                    builder.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UseActivity(activity)));
                    builder.AddAttribute(113, CssScope);
                    builder.OpenElement(114, "div");
                    builder.AddAttribute(115, "class", "promo-activity__content-control");
                    builder.AddAttribute(116, CssScope);
                    builder.OpenElement(117, "div");
                    builder.AddAttribute(118, "class", "promo-activity__name");
                    builder.AddAttribute(119, CssScope);
                    builder.OpenElement(120, "span");
                    builder.AddAttribute(121, CssScope);
                    builder.AddContent(122, activity.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(123, " ");
                    builder.OpenElement(124, "div");
                    builder.AddAttribute(125, "class", "promo-activity__title");
                    builder.AddAttribute(126, CssScope);
                    builder.AddContent(127, basePromoActivity.Activity.ActivityTitle);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(128, $" <div class=\"promo-activity__seal\" {CssScope}></div>");
                    builder.CloseElement();
                    builder.AddMarkupContent(129, " ");

                    builder.OpenElement(130, "div");
                    builder.AddAttribute(131, "class", "promo-activity__footer");
                    builder.AddAttribute(132, CssScope);
                    builder.OpenElement(133, "div");
                    builder.AddAttribute(134, "class", "promo-activity__footer-left");
                    builder.AddAttribute(135, CssScope);

                    // Used promotions skip the check and leave the reason empty, so they show
                    // their validity date like usable ones.
                    if (notUseReason.IsNullOrWhiteSpace())
                    {
                        // An end date at or past Consts.RMS_MaxDate is shown as permanently valid
                        // instead of as a date.
                        if (basePromoActivity.Activity.EndDate >= Consts.RMS_MaxDate)
                        {
                            builder.AddMarkupContent(136, "永久有效 ");
                        }
                        else
                        {
                            builder.AddMarkupContent(137, "有效期至：");
                            builder.AddContent(138, basePromoActivity.Activity.EndDate.ToDateTimeString());
                        }
                    }
                    else
                    {
                        builder.OpenElement(139, "div");
                        builder.AddAttribute(140, "class", "promo-activity__reason");
                        builder.AddAttribute(141, CssScope);

                        // 原因较长时以弹出框展示
                        if (!notUseReason.IsNullOrWhiteSpace() && CalculateChineseLength(notUseReason) > 10)
                        {
                            builder.OpenComponent<Popover>(142);
                            builder.AddComponentParameter(143, "Placement", Placement.Top);
                            builder.AddComponentParameter(144, "Title", "不可用");
                            builder.AddComponentParameter(145, "CustomClass", "m-bs-popover m-bs-popover--custom");
                            builder.AddAttribute(146, "ChildContent", (RenderFragment)(childBuilder =>
                            {
                                childBuilder.AddMarkupContent(147, $"<i class=\"iconfont icon-question\" {CssScope}></i>");
                            }));
                            builder.AddAttribute(148, "Template", (RenderFragment)(templateBuilder =>
                            {
                                templateBuilder.OpenElement(149, "span");
                                templateBuilder.AddAttribute(150, "class", "popover-text");
                                templateBuilder.AddAttribute(151, CssScope);
                                templateBuilder.AddContent(152, notUseReason);
                                templateBuilder.CloseElement();
                            }));
                            builder.CloseComponent();
                        }

                        builder.OpenElement(153, "span");
                        builder.AddAttribute(154, CssScope);
                        builder.AddContent(155, notUseReason);
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                    builder.AddMarkupContent(156, " ");

                    builder.OpenElement(157, "div");
                    builder.AddAttribute(158, "class", "promo-activity__footer-right");
                    builder.AddAttribute(159, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPromoActivityDetail(basePromoActivity)));
                    // Keeps the details click from bubbling to enclosing elements.
                    builder.AddEventStopPropagationAttribute(160, "onclick", true);
                    builder.AddAttribute(161, CssScope);
                    builder.AddMarkupContent(162, $" 详情<i class=\"iconfont icon-deposit-link\" {CssScope}></i>");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(163, " ");

        // 底部按钮
        builder.OpenElement(164, "div");
        builder.AddAttribute(165, "class", "m-modal__footer");
        builder.AddAttribute(166, CssScope);
        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(169, CssScope);

        builder.OpenElement(170, "button");
        builder.AddAttribute(171, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(172, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(173, CssScope);
        builder.AddMarkupContent(174, "关闭");
        builder.CloseElement();
        builder.AddMarkupContent(175, " ");

        builder.OpenElement(176, "button");
        builder.AddAttribute(177, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(178, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEquitiesCard));
        // Cancelling is unavailable until an equity card has been applied to the consumption,
        // because the card id is 0 until then.
        builder.AddAttribute(179, "disabled", AmountLogic.Consumption.EquitiesCardId == 0L);
        builder.AddAttribute(180, CssScope);
        builder.AddMarkupContent(181, " 取消当前权益 ");
        builder.CloseElement();
        builder.AddMarkupContent(182, " ");

        builder.OpenElement(183, "button");
        builder.AddAttribute(184, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BuyEquitiesCard));
        builder.AddAttribute(186, CssScope);
        builder.AddMarkupContent(187, "购买会员权益卡");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
