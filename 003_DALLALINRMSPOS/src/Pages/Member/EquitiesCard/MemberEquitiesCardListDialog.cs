/*
 * Lists a member card's equity cards in a modal, split into those still in effect and those
 * already expired. OnInitializedAsync loads the full list for CardId once. Two computed properties
 * then filter it by EndDate against the current time on each access. BuildRenderTree reads each
 * filter once, draws a category block through RenderCategory for each non-empty group, and shows a
 * no-data message when both groups are empty or the list never loaded. Both groups share one card
 * layout and differ only in their title markup and the CSS class on the level name.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.EquitiesCard;

public class MemberEquitiesCardListDialog : BaseDialog<bool>
{
    /// <summary>
    /// The same marker goes on every element and inside each raw markup string, including the
    /// category titles built in BuildRenderTree.
    /// </summary>
    private const string CssScope = "b-wh9q0qqdz9";

    /// <summary>
    /// Sent as the only field of the list query model.
    /// </summary>
    [Parameter]
    public long CardId { get; set; }

    /// <summary>
    /// Null until the query returns. The two filters below use ?. on it, so they yield null rather
    /// than throwing.
    /// </summary>
    private List<MemberEquitiesCardListResponse> EquitiesCardList {  get; set; }

    /// <summary>
    /// 失效/过期
    /// </summary>
    private List<MemberEquitiesCardListResponse> ExpiredEquitiesCardList => EquitiesCardList?.FindAll(m => m.EndDate < DateTime.Now);

    /// <summary>
    /// 生效中
    /// </summary>
    private List<MemberEquitiesCardListResponse> ValidEquitiesCardList => EquitiesCardList?.FindAll(m => m.EndDate >= DateTime.Now);

    protected override async Task OnInitializedAsync()
    {
        await GetEquitiesCardsAsync();

        await base.OnInitializedAsync();
    }

    private async Task GoBack()
    {
        await Close(true);
    }

    /// <summary>
    /// Wraps the query in InvokeInLoading and stores the returned list as it is. The true returned
    /// by the lambda is not read here.
    /// </summary>
    private async Task GetEquitiesCardsAsync()
    {
        await InvokeInLoading(async () =>
        {
            var model = new QueryMemberEquitiesCardListParamModel
            {
                CardId = CardId
            };
            var data = await new MemberApi().GetMemberEquitiesCards(model);
            EquitiesCardList = data;

            return true;
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each property call reruns FindAll with a fresh DateTime.Now, so each one is read only
        // once per render. Example: with now at noon, a card ending yesterday goes to expiredCards
        // and one ending at 18:00 today goes to validCards. A card ending exactly at now counts as
        // valid, because that filter uses >=.
        var validCards = ValidEquitiesCardList;
        var expiredCards = ExpiredEquitiesCardList;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal equity-card-modal");
        builder.AddAttribute(2, "data-flag", nameof(MemberEquitiesCardListDialog));
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>权益卡</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body equity-card-modal__body");
        builder.AddAttribute(15, CssScope);
        // A null list gives null?.Count, and null > 0 is false. So an unloaded list and an empty
        // one both fall through to the no-data message.
        if (validCards?.Count > 0 || expiredCards?.Count > 0)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "equity-card-section");
            builder.AddAttribute(18, CssScope);

            if (validCards?.Count > 0)
            {
                // Each category gets its own sequence number, 19 or 20, so the diff can tell the
                // two blocks apart when only one of them is present.
                RenderCategory(builder, 19,
                    $"<div class=\"equity-card-category__title\" {CssScope}>生效中</div>",
                    validCards,
                    "equity-cards__status b-equity-cards-status-color b-equity-cards-status-color--active");
            }

            if (expiredCards?.Count > 0)
            {
                // Expired cards get the bare status class, without the active color modifiers used
                // for the valid group.
                RenderCategory(builder, 20,
                    $"<div class=\"equity-card-category__title\" {CssScope}><span {CssScope}>已失效/已过期</span> <i class=\"iconfont\" {CssScope}></i></div>",
                    expiredCards,
                    "equity-cards__status");
            }

            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(21, $"<div class=\"m-empty discount-empty\" {CssScope}><div class=\"m-empty__text\" {CssScope}>暂无数据</div></div>");
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Draws one titled group of cards inside a region, so its inner sequence numbers restart at 0.
    /// titleMarkup is inserted as raw markup, so callers must embed the scope marker themselves.
    /// statusClass is applied to each card's level name.
    /// </summary>
    private static void RenderCategory(RenderTreeBuilder builder, int sequence, string titleMarkup, List<MemberEquitiesCardListResponse> cards, string statusClass)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "equity-card-category");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, titleMarkup);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "equity-card-category__content");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "equity-cards");
        builder.AddAttribute(9, CssScope);

        // Each card reuses sequences 10 to 40. With no keys, the diff matches cards by their
        // position in the list.
        foreach (var card in cards)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "equity-cards__item");
            builder.AddAttribute(12, CssScope);

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "equity-cards__basic");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "equity-cards__name");
            builder.AddAttribute(18, CssScope);
            builder.AddContent(19, card.EquitiesName);
            builder.CloseElement();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", statusClass);
            builder.AddAttribute(22, CssScope);
            builder.AddContent(23, card.GearPositionName);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "equity-cards__details");
            builder.AddAttribute(26, CssScope);
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "equity-cards__field");
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30, $"<label {CssScope}>卡ID：</label>");
            builder.OpenElement(31, "span");
            builder.AddAttribute(32, CssScope);
            builder.AddContent(33, card.CardNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "equity-cards__field");
            builder.AddAttribute(36, CssScope);
            builder.AddMarkupContent(37, $"<label {CssScope}>到期时间：</label>");
            builder.OpenElement(38, "span");
            builder.AddAttribute(39, CssScope);
            // The same EndDate that decided which group the card belongs to is shown here as its
            // expiry time.
            builder.AddContent(40, DateTimeExtend.ToDateTimeStringFilterNullDate(card.EndDate));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }
}
