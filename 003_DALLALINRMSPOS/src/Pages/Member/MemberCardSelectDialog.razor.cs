/*
 * Shows a modal list of member cards, lets the user search for cards by keyword and pick one, and
 * returns the picked card through the dialog's Close call. The list starts as the cards passed in
 * by the caller. It is replaced by the result of a member-card search whenever a search runs,
 * either at start-up when a keyword is already supplied or later from the search button or Submit.
 * Clicking a card item stores it as the selection, and confirming passes that stored card to
 * Close. The hand-written render tree reads the shared fields cardVModels, selectedMemberCard and
 * SearchValue on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member
{
    /// <summary>
    /// The dialog's result type is CardVModel, so the value handed to Close on confirm is the
    /// selected card itself.
    /// </summary>
    public class MemberCardSelectDialog : BaseDialog<CardVModel>
    {
        /// <summary>
        /// 样式隔离标记
        /// </summary>
        private const string CssScope = "b-5xewli9yd0";

        /// <summary>
        /// 会员卡
        /// </summary>
        [Parameter]
        public List<CardVModel> MemberCards { get; set; }

        /// <summary>
        /// 显示全部卡状态(启用/停用/挂失)
        /// </summary>
        [Parameter]
        public bool AllCardStatus { get; set; }

        /// <summary>
        /// 查询关键字
        /// </summary>
        [Parameter]
        public string SearchValue { get; set; }

        /// <summary>
        /// 选中的会员卡
        /// </summary>
        private CardVModel selectedMemberCard { get; set; }

        /// <summary>
        /// The list actually rendered: it starts as the caller's MemberCards and is swapped for
        /// each successful search result, while MemberCards itself is left as passed.
        /// </summary>
        private List<CardVModel> cardVModels { get; set; }

        /// <summary>
        /// The search runs before the base initialisation, so a caller that opens the dialog with a
        /// keyword sees search results rather than its own list.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // This is the same list reference the caller passed, and it may be null, which renders
            // as the empty placeholder.
            this.cardVModels = MemberCards;
            if (!SearchValue.IsNullOrEmpty())
            {
                await OnSearch();
            }

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Submit does double duty. With text in the search box it searches; with an empty box it
        /// confirms. For example, typing a phone tail and submitting runs a search, which clears
        /// SearchValue on success, so a second submit confirms the highlighted card.
        /// </summary>
        public override async Task Submit()
        {
            if (SearchValue.IsNullOrEmpty())
            {
                await OnSubmit();
            }
            else
            {
                await OnSearch();
            }
        }

        /// <summary>
        /// 选中变化时
        /// </summary>
        /// <param name="memberCard"></param>
        /// <returns></returns>
        private Task OnMemberCardChanged(CardVModel memberCard)
        {
            // The click only records the card. Blazor re-renders after the event callback, which
            // is what moves the "selected" class onto the clicked item.
            this.selectedMemberCard = memberCard;
            return Task.CompletedTask;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        private async Task OnSearch()
        {
            // The query runs inside InvokeInLoading with a loading message, and only a true result
            // from it counts as success below.
            bool searchSuccessed = await InvokeInLoading(async () =>
            {
                MemberApi memberApi = new MemberApi();
                // The keyword goes through unchanged. When AllCardStatus is false, only cards in
                // the MemCardStatus.正常 state are requested; when it is true, every value the enum
                // defines is sent.
                SearchMemberCardPageParam param = new SearchMemberCardPageParam()
                {
                    SearchKeyWord = SearchValue,
                    CardStatus = AllCardStatus ? Enum.GetValues<MemCardStatus>().ToList() : new List<MemCardStatus>(1) { MemCardStatus.正常 },
                };
                // Whatever the API returns becomes the rendered list, including null or empty,
                // which then shows the empty placeholder.
                this.cardVModels = await memberApi.SearchMembers(param);
                return true;
            }, "加载中，请稍候...");
            if (searchSuccessed)
            {
                // Clearing the keyword after a successful search switches the next Submit from
                // searching to confirming.
                this.SearchValue = string.Empty;
            }
        }

        private async Task OnSubmit()
        {
            // A null selection keeps the dialog open and shows an error alert instead of closing
            // with no card.
            if (selectedMemberCard != null)
            {
                await Close(selectedMemberCard);
            }
            else
            {
                await AlertDialog.ShowErrorMessage("请选择会员卡");
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per source position and must stay unique and unchanged across
        /// renders so Blazor can diff the tree. The empty placeholder continues at 111 because 46
        /// to 110 belong to RenderMemberCard, whose frames repeat once per card.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every element gets the CssScope attribute with no value so scoped style rules match.
            // The same token is also written literally inside the markup strings, so changing the
            // constant means changing those strings too.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal member-card-modal");
            builder.AddAttribute(2, "data-flag", nameof(MemberCardSelectDialog));
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header member-card-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-5xewli9yd0>选择会员卡</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The header close button calls the parameterless Close overload, so it dismisses the
            // dialog without passing a card.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-5xewli9yd0></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            // 内容区
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body member-card-modal__body");
            builder.AddAttribute(16, CssScope);

            // 查询栏
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "member-card-modal__search-bar");
            builder.AddAttribute(19, CssScope);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "m-modal-search");
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, "<div class=\"m-modal-search__prefix\" b-5xewli9yd0><i class=\"iconfont icon-search\" b-5xewli9yd0></i></div>\r\n                ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "m-modal-search__content");
            builder.AddAttribute(26, CssScope);
            builder.OpenComponent<DallalinInput>(27);
            builder.AddComponentParameter(28, "Class", "m-modal-search__dallalin-input");
            builder.AddComponentParameter(29, "ShowClear", true);
            builder.AddComponentParameter(30, "PlaceHolder", "手机号/手机后4位/会员卡号");
            // Value and ValueChanged together give two-way binding: each edit in the input writes
            // straight into SearchValue, which both Submit and OnSearch read.
            builder.AddComponentParameter(31, "Value", SearchValue);
            builder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => SearchValue = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(33, "\r\n                ");
            builder.OpenElement(34, "button");
            builder.AddAttribute(35, "class", "m-modal-search__btn");
            // The search button runs OnSearch directly, whatever the box holds, so an empty
            // keyword is also sent to the API.
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
            builder.AddAttribute(37, CssScope);
            builder.AddMarkupContent(38, "查询");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(39, "\r\n        ");

            // 查询结果
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "member-card-modal__search-result");
            builder.AddAttribute(42, CssScope);
            // An empty list and a null list both fall to the placeholder branch.
            if (!cardVModels.IsNullOrEmpty())
            {
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "member-cards");
                builder.AddAttribute(45, CssScope);
                // Each card gets its own keyed group of frames from RenderMemberCard in list
                // order.
                foreach (CardVModel card in cardVModels)
                {
                    RenderMemberCard(builder, card);
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(111, "<div class=\"m-modal__empty\" b-5xewli9yd0><div class=\"m-modal__empty-text\" b-5xewli9yd0>暂无数据</div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(112, "\r\n    ");

            // 底部按钮
            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "m-modal__footer");
            builder.AddAttribute(115, CssScope);
            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(118, CssScope);
            builder.OpenElement(119, "button");
            builder.AddAttribute(120, "class", "m-modal__btn m-modal__btn--default");
            // Cancel uses the same parameterless Close as the header button and discards any
            // selection.
            builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(122, CssScope);
            builder.AddMarkupContent(123, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(124, "\r\n            ");
            builder.OpenElement(125, "button");
            builder.AddAttribute(126, "class", "m-modal__btn m-modal__btn--primary");
            // Confirm goes to OnSubmit, not Submit, so it never triggers a search even when the
            // box has text.
            builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSubmit));
            builder.AddAttribute(128, CssScope);
            builder.AddMarkupContent(129, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 绘制单张会员卡
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="card"></param>
        private void RenderMemberCard(RenderTreeBuilder builder, CardVModel card)
        {
            builder.OpenElement(46, "div");
            // The highlight depends on == between the stored selection and the item being drawn.
            // The class string keeps a trailing space when the card is not selected.
            builder.AddAttribute(47, "class", "member-cards__item " + (selectedMemberCard == card ? "selected" : string.Empty));
            // The lambda captures this loop's card, so each item selects its own card.
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMemberCardChanged(card)));
            builder.AddAttribute(49, CssScope);
            // Keying by CardId lets Blazor match items across re-renders and searches. Card ids
            // need to be distinct within one list because Blazor rejects duplicate sibling keys.
            builder.SetKey(card.CardId);

            // 基本信息
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "member-cards__basic");
            builder.AddAttribute(52, CssScope);
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "member-cards__name");
            builder.AddAttribute(55, CssScope);
            builder.AddContent(56, card.MemberName);
            builder.CloseElement();
            builder.AddMarkupContent(57, "\r\n                                ");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "member-cards__mobile");
            builder.AddAttribute(60, CssScope);
            builder.OpenElement(61, "span");
            builder.AddAttribute(62, CssScope);
            // The full or masked number is chosen per card by its own ShowFullMobile flag, so
            // toggling one card leaves the others masked.
            builder.AddContent(63, card.ShowFullMobile ? card.Mobile : card.EncodeMobile);
            builder.CloseElement();
            builder.AddMarkupContent(64, "\r\n                                    ");
            builder.OpenElement(65, "i");
            builder.AddAttribute(66, "class", "iconfont " + (card.ShowFullMobile ? "icon-hide" : "icon-show"));
            // The toggle changes the flag on the card object itself, so the choice survives
            // re-renders for as long as that object stays in the list.
            builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => card.ShowFullMobile = !card.ShowFullMobile));
            // Stopping propagation keeps the eye-icon click from reaching the item's onclick, so
            // revealing a number does not also select the card.
            builder.AddEventStopPropagationAttribute(68, "onclick", true);
            builder.AddAttribute(69, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(70, "\r\n                                ");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "member-cards__level");
            builder.AddAttribute(73, CssScope);
            builder.AddContent(74, card.LevelName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(75, "\r\n                            ");

            // 卡详情
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "member-cards__details");
            builder.AddAttribute(78, CssScope);
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "member-cards__field");
            builder.AddAttribute(81, CssScope);
            builder.AddMarkupContent(82, "<label class=\"member-cards__label\" b-5xewli9yd0>卡类型：</label>\r\n                                    ");
            builder.OpenElement(83, "span");
            builder.AddAttribute(84, "class", "member-cards__value");
            builder.AddAttribute(85, CssScope);
            builder.AddContent(86, card.CardTypeName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(87, "\r\n                                ");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "member-cards__field");
            builder.AddAttribute(90, CssScope);
            builder.AddMarkupContent(91, "<label class=\"member-cards__field__label\" b-5xewli9yd0>余额：</label>\r\n                                    ");
            builder.OpenElement(92, "span");
            builder.AddAttribute(93, "class", "member-cards__field__value");
            builder.AddAttribute(94, CssScope);
            builder.AddMarkupContent(95, "¥");
            // The balance is prefixed with a currency sign and formatted by ToFixedStr with 2 as
            // its argument.
            builder.AddContent(96, card.ActualMoney.ToFixedStr(2));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, "\r\n                                ");
            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "member-cards__field");
            builder.AddAttribute(100, CssScope);
            builder.AddMarkupContent(101, "<label class=\"member-cards__field__label\" b-5xewli9yd0>积分：</label>\r\n                                    ");
            builder.OpenElement(102, "span");
            builder.AddAttribute(103, "class", "member-cards__field__value");
            builder.AddAttribute(104, CssScope);
            builder.AddContent(105, card.Score);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(106, "\r\n                            ");

            // 卡面号
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "member-cards__no");
            builder.AddAttribute(109, CssScope);
            // The card face number renders as the last block of the item, after the details
            // section.
            builder.AddContent(110, card.CardFaceNo);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
