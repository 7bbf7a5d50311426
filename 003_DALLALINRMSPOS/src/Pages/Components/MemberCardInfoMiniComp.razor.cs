/*
 * Renders a compact member-card panel from the MemberCard parameter, and renders nothing while
 * that parameter is null. The left side shows the level tag, the member name with the card type, a
 * phone number with a show/hide toggle, and the card face number. The right side shows score,
 * balance, principal and gift amounts. The toggle flips ShowFullMobile on the model object itself,
 * so the chosen state lives in the object the parent passed in rather than in this component.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class MemberCardInfoMiniComp : BaseComponent
    {
        /// <summary>
        /// Supplies every value shown, read directly from the object on each render. The phone
        /// toggle writes ShowFullMobile back into this same instance.
        /// </summary>
        [Parameter] public CardVModel MemberCard { get; set; }

        /// <summary>
        /// Maps CardMedia to a label: 1 gives "磁卡", 2 gives "IC卡", and any other value, including
        /// 0, falls to "电子卡". It reads MemberCard without a null check, so it must only run while a
        /// card is set.
        /// </summary>
        private string GetCardTypeDisplayName()
        {
            switch (MemberCard.CardMedia)
            {
                case 1:
                    return "磁卡";
                case 2:
                    return "IC卡";
                default:
                    return "电子卡";
            }
        }

        /// <summary>
        /// Builds the tree by hand. Each call site has a fixed sequence number, which Blazor's
        /// diffing uses to match frames between renders, so numbers must stay constant and unique
        /// per call site. Every OpenElement needs a matching CloseElement in the same nesting
        /// order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no card there is no markup at all, which also keeps the property reads below
            // from hitting a null reference.
            if (MemberCard != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "member-card-info");
                builder.AddAttribute(2, "data-flag", "MemberCardInfoMiniComp");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "member-card-info__type-tag");
                // AddMarkupContent inserts its text as raw HTML, so it is only used for fixed
                // literals like this image. Model values go through AddContent, which renders them
                // as encoded text.
                builder.AddMarkupContent(5, "<img class=\"member-card-info__type-tag-img\" src=\"/images/member/member_vip.png\">\r\n            ");
                builder.OpenElement(6, "span");
                builder.AddContent(7, MemberCard.LevelName);
                builder.CloseElement();
                // The first close ends the level-name span and the second ends the type-tag div.
                builder.CloseElement();

                builder.AddMarkupContent(8, "\r\n        ");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "member-card-info__left");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "member-card-info__row");
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "member-card-info__member-name");
                builder.AddContent(15, MemberCard.MemberName);
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n                ");
                builder.OpenElement(17, "span");
                builder.AddAttribute(18, "class", "member-card-info__level-tag");
                builder.AddContent(19, MemberCard.CardTypeName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(20, "\r\n            ");
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "member-card-info__row");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "member-card-info__phone");
                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", "member-card-info__info-text");
                // Chooses which form of the number to print. For example, with ShowFullMobile
                // false the masked EncodeMobile value is shown, and after one click the full
                // Mobile value is shown.
                builder.AddContent(27, MemberCard.ShowFullMobile ? MemberCard.Mobile : MemberCard.EncodeMobile);
                builder.CloseElement();
                builder.AddMarkupContent(28, "\r\n                    ");
                builder.OpenElement(29, "i");
                // The icon names the action now available: "icon-hide" while the full number is
                // visible and "icon-show" while it is masked.
                builder.AddAttribute(30, "class", "iconfont " + (MemberCard.ShowFullMobile ? "icon-hide" : "icon-show"));
                // Creating the callback with this component as receiver makes Blazor re-render the
                // component after the lambda runs. That re-render swaps both the number text and
                // the icon class.
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create(this, () =>
                {
                    MemberCard.ShowFullMobile = !MemberCard.ShowFullMobile;
                }));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(32, "\r\n                ");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "member-card-info__info-text");
                builder.AddContent(35, MemberCard.CardFaceNo);
                builder.CloseElement();
                builder.CloseElement();
                // These three closes end the phone row's outer div, the second row, and the left
                // column, in that order.
                builder.CloseElement();
                builder.AddMarkupContent(36, "\r\n        ");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "member-card-info__right");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "info-card");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "info-card__item");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "info-card__text info-card__text--lg");
                builder.AddContent(45, MemberCard.Score);
                builder.CloseElement();
                builder.AddMarkupContent(46, "\r\n                    ");
                // The label under the score is fixed markup; only the number above it comes from
                // the model.
                builder.AddMarkupContent(47, "<div class=\"info-card__text info-card__text--sm\">积分</div>");
                builder.CloseElement();
                builder.AddMarkupContent(48, "\r\n                ");
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "info-card__item");
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "info-card__text info-card__text--lg");
                builder.AddContent(53, MemberCard.ActualMoney);
                builder.CloseElement();
                builder.AddMarkupContent(54, "\r\n                    ");
                builder.AddMarkupContent(55, "<div class=\"info-card__text info-card__text--sm\">余额</div>");
                builder.CloseElement();
                builder.AddMarkupContent(56, "\r\n                ");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "info-card__item");
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "info-card__text info-card__text--sm");
                // The principal (Money) and gift (PresentMoney) amounts sit as a small sub-line
                // under the larger ActualMoney figure. Each label is static markup and each amount
                // is its own span.
                builder.AddMarkupContent(61, "<span>本金</span>\r\n                        ");
                builder.OpenElement(62, "span");
                builder.AddContent(63, MemberCard.Money);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(64, "\r\n                    ");
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "info-card__text info-card__text--sm");
                builder.AddMarkupContent(67, "<span>赠送</span>\r\n                        ");
                builder.OpenElement(68, "span");
                builder.AddContent(69, MemberCard.PresentMoney);
                builder.CloseElement();
                builder.CloseElement();
                // Closing order here is the last info item, the info-card, the right column, and
                // finally the root div opened at sequence 0.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

    }
}
