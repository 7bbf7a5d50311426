/*
 * Lets the user pick a replacement physical card for OldCard from a list loaded at initialisation.
 * The list is filtered by the search key, OldCard's card type and gift template, and a fixed sales
 * status. Clicking a row stores it in CurrentCard; the render compares each row against
 * CurrentCard to mark the selected one. Confirm closes the dialog with CurrentCard as the
 * PhysicalCardResponse result, or shows an error if nothing is chosen. Cancel and the close icon
 * call the parameterless Close instead.
 */
#pragma warning disable 1591

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using BootstrapBlazor.Components;
    using DALLALIN.RMS.Business.Apis;
    using DALLALIN.RMS.Models.ParamModel.Member;
    using DALLALIN.RMS.Models.ResponseModel.Member;

    public class PhysicalChooseChangeCardDialog : DALLALIN.RMS.POS.Components.Cores.BaseDialog<DALLALIN.RMS.Models.ResponseModel.Member.PhysicalCardResponse>
    {
        /// <summary>
        /// Passed unchanged as the query's SearchKey.
        /// </summary>
        [Microsoft.AspNetCore.Components.ParameterAttribute] public string SearchMemberKey { get; set; }
        /// <summary>
        /// Only CardTypeId and GiftCardTemplateId are read, to restrict the list to cards of the
        /// same type and template. It must be set before initialisation because both are
        /// dereferenced directly.
        /// </summary>
        [Microsoft.AspNetCore.Components.ParameterAttribute] public DALLALIN.RMS.Models.ResponseModel.Member.PhysicalCardDetailResponse OldCard { get; set; }

    /// <summary>
    /// Null until the query returns. Null or empty renders the "no data" block.
    /// </summary>
    private List<PhysicalCardResponse>? PhysicalCards { get; set; }
    /// <summary>
    /// Null until a row is clicked. Rows are matched to it by CardId.
    /// </summary>
    private PhysicalCardResponse? CurrentCard { get; set; }
    protected override async Task OnInitializedAsync()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PhysicalCardListParamModel param = new PhysicalCardListParamModel
            {
                SearchKey = SearchMemberKey,
                CardTypeId = OldCard.CardTypeId,
                GiftTemplateId= OldCard.GiftCardTemplateId,
                SalesStatus=2,
            };
            // The query result replaces the list wholesale. It is loaded once, because the
            // parameters are not re-read later.
            PhysicalCards = await new MemberApi().QueryPhysicalCardList(param);
            return true;
        }, "加载中，请稍候...");
        await base.OnInitializedAsync();
    }
    /// <summary>
    /// 选择会员卡
    /// </summary>
    private async Task SelectCardAsync(PhysicalCardResponse card)
    {
        // Only records the choice. The EventCallback bound to this component re-renders it after
        // the handler, which moves the "selected" class to this card.
        this.CurrentCard = card;
        // Gives the method an await so it matches the async callback shape; it does no other
        // asynchronous work.
        await Task.CompletedTask;
    }
    /// <summary>
    /// 提交
    /// </summary>
    private async Task SumbitAsync()
    {
        // Guard that shows "Please select a membership card" and keeps the dialog open when
        // nothing is chosen.
        if (CurrentCard == null)
        {
            await AlertDialog.ShowErrorMessage("请选择会员卡");
            return;
        }
        // Closes the dialog with the chosen card as its result.
        await Close(CurrentCard);
    }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal physical-choose-card-modal");
            builder.AddAttribute(2, "data-flag", "PhysicalChooseChangeCardDialog");
            builder.AddAttribute(3, "b-bvewexkt55");

            // header
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, "b-bvewexkt55");
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-bvewexkt55>请选择需要更换的会员卡</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
            builder.AddAttribute(11, "b-bvewexkt55");
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-bvewexkt55></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n\r\n    ");

            // body
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body physical-choose-card-modal__body");
            builder.AddAttribute(16, "b-bvewexkt55");
            if (PhysicalCards?.Count > 0)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "physical-choose-card-modal__body-main card-list");
                builder.AddAttribute(19, "b-bvewexkt55");
                foreach (var card in PhysicalCards)
                {
                    // Compares CardId values rather than object references. With no choice,
                    // CurrentCard?.CardId is null and no row matches.
                    var selected = card.CardId == CurrentCard?.CardId;
                    builder.OpenElement(20, "div");
                    // Produces "card selected" for the chosen row and "card " for the others.
                    builder.AddAttribute(21, "class", "card " + (selected ? "selected" : ""));
                    // Each foreach iteration has its own card variable, so every row's lambda
                    // selects that row's card and not the last one in the list.
                    builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCardAsync(card)));
                    builder.AddAttribute(23, "b-bvewexkt55");

                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "card__name-row");
                    builder.AddAttribute(26, "b-bvewexkt55");
                    builder.OpenElement(27, "span");
                    builder.AddAttribute(28, "class", "card__name-text");
                    builder.AddAttribute(29, "b-bvewexkt55");
                    builder.AddContent(30, card.CardName);
                    builder.CloseElement();
                    builder.AddMarkupContent(31, "\r\n                            ");
                    builder.OpenElement(32, "div");
                    builder.AddAttribute(33, "class", "card__tags");
                    builder.AddAttribute(34, "b-bvewexkt55");
                    // The level tag is skipped when the type text equals "礼品卡" ("gift card"). The
                    // type tag after it is always shown.
                    if (card.CardTypeStr != "礼品卡")
                    {
                        builder.OpenElement(35, "span");
                        builder.AddAttribute(36, "class", "card__level-tag");
                        builder.AddAttribute(37, "b-bvewexkt55");
                        builder.AddContent(38, card.CardLevelStr);
                        builder.CloseElement();
                    }
                    builder.OpenElement(39, "span");
                    builder.AddAttribute(40, "class", "card__type-tag");
                    builder.AddAttribute(41, "b-bvewexkt55");
                    builder.AddContent(42, card.CardTypeStr);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(43, "\r\n                        ");

                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "card__field");
                    builder.AddAttribute(46, "b-bvewexkt55");
                    builder.AddMarkupContent(47, "<span b-bvewexkt55>卡号：</span>\r\n                            ");
                    builder.OpenElement(48, "span");
                    builder.AddAttribute(49, "b-bvewexkt55");
                    // The card's face number is shown after the "Card number:" label.
                    builder.AddContent(50, card.CardFaceNum);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(51, "<div class=\"m-empty\" b-bvewexkt55><div class=\"m-empty__text\" b-bvewexkt55>暂无数据</div></div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n\r\n    ");

            // footer
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-modal__footer physical-choose-card-modal__footer");
            builder.AddAttribute(55, "b-bvewexkt55");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(58, "b-bvewexkt55");
            builder.OpenElement(59, "button");
            builder.AddAttribute(60, "class", "m-modal__btn m-modal__btn--default");
            // Cancel uses the parameterless Close, so no card is passed back.
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
            builder.AddAttribute(62, "b-bvewexkt55");
            builder.AddMarkupContent(63, "取消");
            builder.CloseElement();
            builder.AddMarkupContent(64, "\r\n            ");
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "class", "m-modal__btn m-modal__btn--primary");
            // Confirm goes through SumbitAsync, which enforces that a card has been selected.
            builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)SumbitAsync));
            builder.AddAttribute(68, "b-bvewexkt55");
            builder.AddMarkupContent(69, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
#pragma warning restore 1591
