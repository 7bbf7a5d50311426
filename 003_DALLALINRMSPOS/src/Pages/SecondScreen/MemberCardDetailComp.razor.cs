/*
 * Renders a second-screen member detail modal as a fixed render tree: a header with a title and,
 * when Card is set, the member's identity, balances and card-opening details, then a body that
 * lists Coupons as coupon cards or shows an empty-coupon message. Card and Coupons both come in as
 * parameters, and BuildRenderTree only reads them; nothing is fetched or changed here. Card gates
 * both the header details and the whole coupon area, so with no card the modal shows only its
 * title and an empty body.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    /// <summary>
    /// Builds its markup in code rather than from a Razor template, so every element and attribute
    /// below is written through RenderTreeBuilder calls.
    /// </summary>
    public class MemberCardDetailComp : BaseComponent
    {
        [Parameter]
        public CardDetailVModel? Card { get; set; }
        /// <summary>
        /// No default value is assigned, so this stays null unless a parent passes it; the body
        /// checks it through the IsNullOrEmpty extension before enumerating it.
        /// </summary>
        [Parameter]
        public List<MemberCouponListResponse> Coupons { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals, one per source position, and the renderer diffs by
        /// them. Nesting is kept only by pairing each OpenElement with a CloseElement further down,
        /// so adding or removing an element also means moving its matching close.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "second-screen-member-info-modal");
            builder.AddAttribute(2, "data-flag", "MemberCardDetailComp");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "second-screen-member-info-modal__header");
            // Static labels go through AddMarkupContent as raw HTML, while every member and coupon
            // value goes through AddContent, which writes it as text rather than parsing it as
            // markup.
            builder.AddMarkupContent(5, "<div class=\"second-screen-member-info-modal__title\">会员详情</div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "second-screen-member-info-modal__other");
            // Without a card the __other container is still emitted, but it is left empty.
            if (Card != null)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "member-info");

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "member-info__left");

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "member-info__type");
                builder.AddMarkupContent(14, "<img class=\"member-info__type-img\" src=\"/images/member/member_vip.png\">");
                builder.OpenElement(15, "span");
                builder.AddContent(16, Card.CardTypeName);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "member-info__basic");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "member-info__name");
                builder.AddContent(21, Card.MemberName);
                builder.CloseElement();
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "member-info__level");
                builder.AddContent(24, Card.LevelName);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "member-info__details");
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "member-info__mobile");
                builder.OpenElement(29, "span");
                // The mobile number is shown exactly as EncodeMobile holds it, with no formatting
                // applied here.
                builder.AddContent(30, Card.EncodeMobile);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "member-info__no");
                builder.AddContent(33, Card.CardFaceNo);
                builder.CloseElement();
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "member-info__birthday");
                builder.AddMarkupContent(36, "<label>生日</label>");
                builder.OpenElement(37, "span");
                // The Gregorian and Chinese-calendar birthdays sit side by side under one label,
                // and each is used as the string the card already holds.
                builder.AddContent(38, Card.GregorianCalendarBirthdayStr);
                builder.CloseElement();
                builder.OpenElement(39, "span");
                builder.AddAttribute(40, "class", "member-info__birthday-Chinese");
                builder.AddContent(41, Card.ChineseCalendarBirthdayStr);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Closes member-info__left; the right column below is its sibling inside
                // member-info.
                builder.CloseElement();

                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "member-info__right");

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "member-stats");
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "member-stats__item");
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "member-stats__value");
                // 'g0' is the general format with zero precision, which means the type's default
                // precision rather than rounding to whole numbers, so a score of 12.5 shows as
                // '12.5' and 120 shows as '120'.
                builder.AddContent(50, Card.Score.ToString("g0"));
                builder.CloseElement();
                builder.AddMarkupContent(51, "<div class=\"member-stats__title\">积分</div>");
                builder.CloseElement();
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "member-stats__item");
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "member-stats__value");
                // The balance, principal and present amounts are passed to AddContent without a
                // format string, so they display with their type's default text conversion.
                builder.AddContent(56, Card.ActualMoney);
                builder.CloseElement();
                builder.AddMarkupContent(57, "<div class=\"member-stats__title\">会员余额</div>");
                builder.CloseElement();
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "member-stats__item");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "member-stats__field");
                builder.AddMarkupContent(62, "<label>本金</label>");
                builder.OpenElement(63, "span");
                builder.AddContent(64, Card.Money);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "member-stats__field");
                builder.AddMarkupContent(67, "<label>赠送</label>");
                builder.OpenElement(68, "span");
                builder.AddContent(69, Card.PresentMoney);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "member-open-card");
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "member-open-card__item");
                builder.AddMarkupContent(74, "<label>开卡门店</label>");
                builder.OpenElement(75, "span");
                builder.AddContent(76, Card.OpenCardOrgName);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "member-open-card__item");
                builder.AddMarkupContent(79, "<label>开卡时间</label>");
                builder.OpenElement(80, "span");
                // OpenCardTime is likewise passed without a format, so its display depends on the
                // value's default text conversion.
                builder.AddContent(81, Card.OpenCardTime);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Closes member-info__right; the next close ends the member-info wrapper opened
                // under the Card check.
                builder.CloseElement();

                builder.CloseElement();
            }
            // These two closes end the __other container and then the header, and they run whether
            // or not Card was set.
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "second-screen-member-info-modal__body");
            // The body container is always emitted, but its contents depend first on Card and then
            // on Coupons.
            if (Card != null)
            {
                if (!Coupons.IsNullOrEmpty())
                {
                    builder.OpenElement(84, "div");
                    builder.AddAttribute(85, "class", "coupons");
                    // Each iteration reuses sequence numbers 86 through 117, and no key is set, so
                    // between renders the renderer matches coupon cards by their position in the
                    // list.
                    foreach (var coupon in Coupons)
                    {
                        builder.OpenElement(86, "div");
                        builder.AddAttribute(87, "class", "b-coupon b-coupon--360x112");
                        builder.OpenElement(88, "div");
                        builder.AddAttribute(89, "class", "b-coupon__content");

                        builder.OpenElement(90, "div");
                        builder.AddAttribute(91, "class", "b-coupon__left");
                        builder.OpenElement(92, "div");
                        builder.AddAttribute(93, "class", "b-coupon__preferential");
                        builder.AddContent(94, coupon.PreferentialStr);
                        builder.CloseElement();
                        builder.OpenElement(95, "div");
                        builder.AddAttribute(96, "class", "b-coupon__threshold");
                        builder.AddContent(97, coupon.CouponThreshold);
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(98, "div");
                        builder.AddAttribute(99, "class", "b-coupon__right");
                        builder.OpenElement(100, "div");
                        builder.AddAttribute(101, "class", "b-coupon__name");
                        builder.AddContent(102, coupon.CouponName);
                        builder.CloseElement();
                        builder.OpenElement(103, "div");
                        builder.AddAttribute(104, "class", "b-coupon__type");
                        builder.AddContent(105, coupon.CouponTypeStr);
                        builder.CloseElement();
                        builder.OpenElement(106, "div");
                        builder.AddAttribute(107, "class", "b-coupon__count");
                        // The count and the ' 张' unit suffix are separate frames in the same div,
                        // so the unit always follows the number.
                        builder.AddContent(108, coupon.Count);
                        builder.AddMarkupContent(109, " 张");
                        builder.CloseElement();
                        builder.OpenElement(110, "div");
                        builder.AddAttribute(111, "class", "d-flex justify-content-between align-items-center");
                        builder.AddAttribute(112, "style", "margin-top: auto;");
                        builder.OpenElement(113, "div");
                        builder.AddAttribute(114, "class", "b-coupon__expired");
                        builder.AddAttribute(115, "style", "flex: 1;");
                        builder.AddMarkupContent(116, "有效期：");
                        // ToDateString is the only formatting applied to ExpireTime here, after
                        // the fixed validity label.
                        builder.AddContent(117, coupon.ExpireTime.ToDateString());
                        builder.CloseElement();
                        builder.CloseElement();
                        // Closes b-coupon__right, after the flex row and its expiry cell have been
                        // closed.
                        builder.CloseElement();

                        // These two closes end b-coupon__content and then the card opened at the
                        // top of this iteration.
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                else
                {
                    // The empty-coupon placeholder appears only when a card exists, so a missing
                    // card gives an empty body instead.
                    builder.AddMarkupContent(118, "<div class=\"m-empty\"><div class=\"m-empty__text\">暂无优惠券</div></div>");
                }
            }
            builder.CloseElement();

            // Closes the root modal container opened first.
            builder.CloseElement();
        }
    }
}
