/*
 * Renders a modal listing member cards and returns the one the user confirms. A click on a card
 * only stores its CardId in selectedCardId, and the re-render after the click moves the selected
 * class to that card; nothing closes at that point. The confirm button runs Submit, which looks
 * the stored id up in Cards. Submit shows an error alert when no card matches, or otherwise closes
 * the dialog with the card it found. The cancel button and the header close button both close
 * without a card.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

/// <summary>
/// CardVModel is the type handed to Close when Submit finds the chosen card.
/// </summary>
public class SelectMemberCardDialog : BaseDialog<CardVModel>
{
    /// <summary>
    /// Attribute name added to every element and markup string so this dialog's CSS-isolation rules
    /// match the hand-built tree.
    /// </summary>
    const string CssScope = "b-add8rx4gj7";

    /// <summary>
    /// Used both for rendering and for Submit's lookup, so the chosen card must still be in this
    /// list when confirm is pressed.
    /// </summary>
    [Parameter]
    public List<BusinessLogicCommon.Models.CardVModel> Cards { get; set; }

    /// <summary>
    /// Id of the last clicked card. It starts at 0, so nothing is selected before a click unless
    /// some card happens to have CardId 0.
    /// </summary>
    long selectedCardId;

    /// <summary>
    /// The body runs through base.Invoke. An id that matches no card, including the initial 0,
    /// shows 请选择会员卡 and leaves the dialog open; with duplicate ids, FirstOrDefault returns the
    /// first matching card.
    /// </summary>
    public override Task Submit()
        => base.Invoke(func: async () =>
        {
            var card = Cards.FirstOrDefault(t => t.CardId == selectedCardId);
            if (card == null)
            {
                await AlertDialog.ShowErrorMessage("请选择会员卡");
                return;
            }

            await this.Close(card);
        });

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal member-card-modal");
        builder.AddAttribute(2, "data-flag", "SelectMemberCardDialog");
        builder.AddAttribute(3, CssScope);

        // header
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header member-card-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>选择会员卡</div>\r\n");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        // body
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body member-card-modal__body");
        builder.AddAttribute(15, CssScope);
        // Null or empty Cards renders an empty body; with an empty list, confirm always ends in
        // the error alert.
        if (!Cards.IsNullOrEmpty())
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "member-cards");
            builder.AddAttribute(18, CssScope);
            foreach (var card in Cards)
            {
                builder.OpenElement(19, "div");
                // Re-evaluated on every render, so after a click the previous card loses the
                // selected class and the clicked one gains it.
                builder.AddAttribute(20, "class", "member-cards__item " + (card.CardId == selectedCardId ? "selected" : string.Empty));
                // The callback is bound to this component, so Blazor re-renders it after the
                // assignment runs. Each lambda captures its own loop card, so it stores that
                // card's id.
                builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { selectedCardId = card.CardId; }));
                builder.AddAttribute(22, CssScope);
                // Keys the item by CardId so the diff matches items to cards when the list
                // changes; Blazor throws if two sibling items share the same key.
                builder.SetKey(card.CardId);

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "member-cards__basic");
                builder.AddAttribute(25, CssScope);
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "member-cards__name");
                builder.AddAttribute(28, CssScope);
                // Shows EncodeMobile when it has non-blank text, and otherwise falls back to
                // MemberName.
                builder.AddContent(29, StringExtend.IsNullOrWhiteSpace(card.EncodeMobile) ? card.MemberName : card.EncodeMobile);
                builder.CloseElement();
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "member-cards__level");
                builder.AddAttribute(32, CssScope);
                builder.AddContent(33, card.LevelName);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "member-cards__details");
                builder.AddAttribute(36, CssScope);

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "member-cards__field");
                builder.AddAttribute(39, CssScope);
                builder.AddMarkupContent(40, $"<label class=\"member-cards__label\" {CssScope}>卡类型：</label>\r\n");
                builder.OpenElement(41, "span");
                builder.AddAttribute(42, "class", "member-cards__value");
                builder.AddAttribute(43, CssScope);
                builder.AddContent(44, card.CardTypeName);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "member-cards__field");
                builder.AddAttribute(47, CssScope);
                builder.AddMarkupContent(48, $"<label class=\"member-cards__field__label\" {CssScope}>余额：</label>\r\n");
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "class", "member-cards__field__value");
                builder.AddAttribute(51, CssScope);
                builder.AddMarkupContent(52, "¥");
                // The balance is printed after a literal ¥ sign, formatted by ToFixedStr with 2 as
                // its argument.
                builder.AddContent(53, card.TotalMoney.ToFixedStr(2));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "member-cards__field");
                builder.AddAttribute(56, CssScope);
                builder.AddMarkupContent(57, $"<label class=\"member-cards__field__label\" {CssScope}>积分：</label>\r\n");
                builder.OpenElement(58, "span");
                builder.AddAttribute(59, "class", "member-cards__field__value");
                builder.AddAttribute(60, CssScope);
                builder.AddContent(61, card.Score);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "member-cards__no");
                builder.AddAttribute(64, CssScope);
                builder.AddContent(65, card.CardFaceNo);
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // footer
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "m-modal__footer");
        builder.AddAttribute(68, CssScope);
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(71, CssScope);
        builder.OpenElement(72, "button");
        builder.AddAttribute(73, "class", "m-modal__btn m-modal__btn--default");
        // Cancel closes with no card, whatever was clicked before.
        builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(75, CssScope);
        builder.AddMarkupContent(76, "取消");
        builder.CloseElement();
        builder.OpenElement(77, "button");
        builder.AddAttribute(78, "class", "m-modal__btn m-modal__btn--primary");
        // Confirm goes through Submit, so the dialog closes with a card only after the lookup
        // succeeds.
        builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
        builder.AddAttribute(80, CssScope);
        builder.AddMarkupContent(81, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
