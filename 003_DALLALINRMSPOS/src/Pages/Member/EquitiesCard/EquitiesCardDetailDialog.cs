/*
 * Shows a modal describing one perk card, loading it by EquitiesCardId and listing its enabled
 * perks as numbered rows. Initialisation fetches the card, pairs each opening-gift coupon with its
 * cached coupon template into CouponList, and removes gift entries with no cached template from
 * the card's own GiveCoupons. That pruning keeps the rendered coupon total and the rendered coupon
 * cards describing the same set. Rows are numbered through the shared Index counter. While
 * EquitiesCardInfo is null the body shows an empty-state message. The close icon and the footer
 * button both call the base dialog's parameterless Close.
 */
#pragma warning disable 1591

namespace DALLALIN.RMS.POS.Pages.Member.EquitiesCard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using BootstrapBlazor.Components;
    using DALLALIN.RMS.Business;
    using DALLALIN.RMS.Business.Apis;
    using DALLALIN.RMS.Models.Entitys;
    using DALLALIN.RMS.Models.ResponseModel.Coupon;
    using DALLALIN.RMS.Models.ResponseModel.Member;
    using DALLALIN.RMS.POS.Pages.Member.EquitiesCard;

    public class EquitiesCardDetailDialog : DALLALIN.RMS.POS.Components.Cores.BaseDialog<bool>
    {
        /// <summary>
        /// Key passed to EquitiesCardApi.QueryById. It is only read during initialisation, so
        /// changing it after the dialog opens does not reload the card.
        /// </summary>
        [Microsoft.AspNetCore.Components.ParameterAttribute] public long EquitiesCardId { get; set; }

    /// <summary>
    /// Card returned by the query, or null, in which case the body shows the "no perk info"
    /// message. Its GiveCoupons list is edited in place during loading.
    /// </summary>
    private EquitiesCardListResponse EquitiesCardInfo { get; set; }

    /// <summary>
    /// Display rows for the opening-gift coupons that matched a cached template, in GiveCoupons
    /// order. It starts empty, so the coupon loop in the render draws nothing when no gift entry
    /// matches.
    /// </summary>
    private List<CouponTemplateResponse>? CouponList { get; set; } = new List<CouponTemplateResponse>();

    /// <summary>
    /// Running number for the perk rows. It is reset at the start of each render and incremented
    /// per perk row, so every render numbers the perks from 1.
    /// </summary>
    private int Index { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Runs the load inside the base class's loading wrapper with a "Loading, please wait..."
        // message. The delegate returns true once the card is fetched and its coupons are matched.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            EquitiesCardInfo = await new EquitiesCardApi().QueryById(EquitiesCardId);

            // The null-conditional chain runs the matching only when the card, its reward config,
            // its opening config and GiveCoupons all exist and the list has at least one entry.
            // Otherwise CouponList stays empty.
            if (EquitiesCardInfo?.RewardConfigModel?.OpenCard?.GiveCoupons?.Count > 0)
            {
                // Narrows the cached templates to those whose id appears in GiveCoupons, so the
                // per-entry lookup below searches a short list. Example: gift ids {5, 9} with only
                // template 5 cached gives queryCoupons = [template 5].
                var queryCoupons = DataCache.Instance.CouponTemplateRecord.FindAll(m => EquitiesCardInfo.RewardConfigModel.OpenCard.GiveCoupons.Exists(n => n.CouponTemplateId == m.CouponTemplateId));

                // Unmatched entries are gathered here and removed after the loop. Removing them
                // from GiveCoupons inside the foreach would change the list during enumeration and
                // throw InvalidOperationException.
                var removeCoupons = new List<DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon.GiveCouponConfig>();

                foreach (var item in EquitiesCardInfo.RewardConfigModel.OpenCard.GiveCoupons)
                {
                    // Find returns the first template with this id, or null when none is cached.
                    var coupon = queryCoupons.Find(m => m.CouponTemplateId == item.CouponTemplateId);

                    if (coupon != null)
                    {
                        // Combines both sources: the name and GiveCount come from the card's gift
                        // entry, while the type and the config blocks come from the cached
                        // template. The template's stored coupon type is cast to the CouponType
                        // enum.
                        CouponList.Add(new CouponTemplateResponse
                        {
                            CouponTemplateId = item.CouponTemplateId,
                            CouponType = (DALLALIN.RMS.Enums.Coupon.CouponType)coupon.CouponType,
                            PreferentialConfig = coupon.PreferentialConfig,
                            TimeConfig = coupon.TimeConfig,
                            CouponTemplateName = item.CouponTemplateName,
                            AdvancedConfig = coupon.AdvancedConfig,
                            GiveCount = item.GiveCount,
                            OtherConfig = coupon.OtherConfig,
                            ScopeConfig = coupon.ScopeConfig
                        });
                    }
                    else
                    {
                        // Continuing the example, entry 9 has no template, so it is removed after
                        // the loop and GiveCoupons becomes [5]. The render's total then counts
                        // only coupons that also appear as cards.
                        removeCoupons.Add(item);
                    }
                }

                foreach (var item in removeCoupons)
                {
                    EquitiesCardInfo.RewardConfigModel.OpenCard.GiveCoupons.Remove(item);
                }
            }

            return true;
        }, "加载中，请稍候...");

        // Base initialisation runs only after the whole load has finished.
        await base.OnInitializedAsync();
    }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            Index = 0;
            // Sequence numbers are tied to fixed positions in this method, which lets Blazor's
            // diff match elements between renders. Inside loops the same numbers repeat for every
            // item.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal equity-modal");
            builder.AddAttribute(2, "data-flag", "EquitiesCardDetailDialog");
            builder.AddAttribute(3, "b-3pod2s3j9h");

            // header
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, "b-3pod2s3j9h");
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-3pod2s3j9h>权益详情</div>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // The Func<Task> cast selects the base dialog's parameterless Close, so the close icon
            // closes without passing a result.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
            builder.AddAttribute(11, "b-3pod2s3j9h");
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-3pod2s3j9h></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n    ");

            // body
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body equity-modal__body");
            builder.AddAttribute(16, "b-3pod2s3j9h");
            // The perk list is built only once the card has loaded. Otherwise the "no perk info"
            // block is rendered in its place.
            if (EquitiesCardInfo != null)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "equity");
                builder.AddAttribute(19, "b-3pod2s3j9h");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "equity__title");
                builder.AddAttribute(22, "b-3pod2s3j9h");
                builder.AddContent(23, EquitiesCardInfo.EquitiesName);
                builder.CloseElement();
                builder.AddMarkupContent(24, "\r\n                ");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "equity__content");
                builder.AddAttribute(27, "b-3pod2s3j9h");
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "equity-info");
                builder.AddAttribute(30, "b-3pod2s3j9h");

                // opening points
                if (EquitiesCardInfo.RewardConfigModel?.OpenCard?.IsGiveScore == true)
                {
                    // Each enabled perk adds an item whose title starts with ++Index, so disabled
                    // perks leave no gaps in the numbering. Example: with only opening points and
                    // per-spend points on, they render as 1 and 2.
                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "equity-info__item");
                    builder.AddAttribute(33, "b-3pod2s3j9h");
                    builder.OpenElement(34, "div");
                    builder.AddAttribute(35, "class", "equity-info__title");
                    builder.AddAttribute(36, "b-3pod2s3j9h");
                    builder.AddContent(37, ++Index);
                    builder.AddMarkupContent(38, " 、开卡赠送积分 ");
                    // Shows the number of points given on opening the card.
                    builder.AddContent(39, EquitiesCardInfo.RewardConfigModel.OpenCard.GiveScore);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // opening coupons
                if (EquitiesCardInfo.RewardConfigModel?.OpenCard?.IsGiveCoupon == true)
                {
                    // The coupon perk's item stays open past its title so that the coupon cards
                    // below are nested inside it.
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "equity-info__item");
                    builder.AddAttribute(42, "b-3pod2s3j9h");
                    builder.OpenElement(43, "div");
                    builder.AddAttribute(44, "class", "equity-info__title");
                    builder.AddAttribute(45, "b-3pod2s3j9h");
                    builder.AddContent(46, ++Index);
                    builder.AddMarkupContent(47, " 、\r\n                                    开卡赠送优惠券\r\n                                    ");
                    // The total is the sum of GiveCount over the pruned GiveCoupons. Example:
                    // entries with counts 2 and 3 give "5", and each card below shows its own 2 or
                    // 3.
                    builder.AddContent(48, EquitiesCardInfo.RewardConfigModel.OpenCard.GiveCoupons.Sum(m => m.GiveCount));
                    builder.AddMarkupContent(49, "\r\n                                    张（");
                    // The coupon rule text from the card is shown in brackets after the total.
                    builder.AddContent(50, EquitiesCardInfo.OpenCardGiveCouponRule);
                    builder.AddMarkupContent(51, "）\r\n                                ");
                    builder.CloseElement();

                    // Draws one coupon card per CouponList row, with the discount and threshold on
                    // the left and the name, type, validity and count on the right.
                    foreach (var coupon in CouponList)
                    {
                        builder.OpenElement(52, "div");
                        builder.AddAttribute(53, "class", "b-coupon b-coupon--376x112 equity-info__coupon");
                        builder.AddAttribute(54, "b-3pod2s3j9h");
                        builder.OpenElement(55, "div");
                        builder.AddAttribute(56, "class", "b-coupon__content");
                        builder.AddAttribute(57, "b-3pod2s3j9h");

                        builder.OpenElement(58, "div");
                        builder.AddAttribute(59, "class", "b-coupon__left");
                        builder.AddAttribute(60, "b-3pod2s3j9h");
                        builder.OpenElement(61, "div");
                        builder.AddAttribute(62, "class", "b-coupon__preferential");
                        builder.AddAttribute(63, "b-3pod2s3j9h");
                        builder.AddMarkupContent(64, "\r\n                                                    ¥ ");
                        // The discount text is preceded by a ¥ sign.
                        builder.AddContent(65, coupon.PreferentialStr);
                        builder.CloseElement();
                        builder.AddMarkupContent(66, "\r\n                                                ");
                        builder.OpenElement(67, "div");
                        builder.AddAttribute(68, "class", "b-coupon__threshold");
                        builder.AddAttribute(69, "b-3pod2s3j9h");
                        builder.AddContent(70, coupon.CouponThreshold);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(71, "\r\n                                            ");

                        builder.OpenElement(72, "div");
                        builder.AddAttribute(73, "class", "b-coupon__right");
                        builder.AddAttribute(74, "b-3pod2s3j9h");
                        builder.OpenElement(75, "div");
                        builder.AddAttribute(76, "class", "b-coupon__name");
                        builder.AddAttribute(77, "b-3pod2s3j9h");
                        builder.AddContent(78, coupon.CouponTemplateName);
                        builder.CloseElement();
                        builder.AddMarkupContent(79, "\r\n                                                ");
                        builder.OpenElement(80, "div");
                        builder.AddAttribute(81, "class", "b-coupon__type");
                        builder.AddAttribute(82, "b-3pod2s3j9h");
                        builder.AddContent(83, coupon.CouponTypeStr);
                        builder.CloseElement();
                        builder.AddMarkupContent(84, "\r\n                                                ");
                        builder.OpenElement(85, "div");
                        builder.AddAttribute(86, "class", "b-coupon__expired");
                        builder.AddAttribute(87, "b-3pod2s3j9h");
                        builder.AddMarkupContent(88, "\r\n                                                    有效期：");
                        builder.AddContent(89, coupon.TimeConfigModel.ValidityPeriodStr);
                        builder.CloseElement();
                        builder.AddMarkupContent(90, "\r\n                                                ");
                        builder.OpenElement(91, "div");
                        builder.AddAttribute(92, "class", "b-coupon__count");
                        builder.AddAttribute(93, "b-3pod2s3j9h");
                        // Per-coupon quantity taken from the gift entry, not from the template.
                        builder.AddContent(94, coupon.GiveCount);
                        builder.AddMarkupContent(95, " 张\r\n                                                ");
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    // Closes the coupon perk's item div after all coupon cards, matching the
                    // element opened for this perk.
                    builder.CloseElement();
                }

                // periodic gifts
                if (EquitiesCardInfo.RewardConfigModel?.Periodicity?.IsPeriodicityReward == true)
                {
                    // The periodic gift row shows only the card's periodic rule text in brackets;
                    // no coupon cards are drawn for it.
                    builder.OpenElement(96, "div");
                    builder.AddAttribute(97, "class", "equity-info__item");
                    builder.AddAttribute(98, "b-3pod2s3j9h");
                    builder.OpenElement(99, "div");
                    builder.AddAttribute(100, "class", "equity-info__title");
                    builder.AddAttribute(101, "b-3pod2s3j9h");
                    builder.AddContent(102, ++Index);
                    builder.AddMarkupContent(103, " 、周期好礼（");
                    builder.AddContent(104, EquitiesCardInfo.PeriodicityGiveCouponRule);
                    builder.AddMarkupContent(105, "）\r\n                                ");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // points per spend
                if (EquitiesCardInfo.ScoreConfigModel?.IsOpenScore == true)
                {
                    // Renders as "spend ConsumeAmount yuan, earn GiveScore points". Example: 10
                    // and 1 read as spend 10 yuan, earn 1 points.
                    builder.OpenElement(106, "div");
                    builder.AddAttribute(107, "class", "equity-info__item");
                    builder.AddAttribute(108, "b-3pod2s3j9h");
                    builder.OpenElement(109, "div");
                    builder.AddAttribute(110, "class", "equity-info__title");
                    builder.AddAttribute(111, "b-3pod2s3j9h");
                    builder.AddContent(112, ++Index);
                    builder.AddMarkupContent(113, " 、\r\n                                    每消费 ");
                    builder.AddContent(114, EquitiesCardInfo.ScoreConfigModel.ConsumeAmount);
                    builder.AddMarkupContent(115, " 元，\r\n                                    获取 ");
                    builder.AddContent(116, EquitiesCardInfo.ScoreConfigModel.GiveScore);
                    builder.AddMarkupContent(117, " 积分\r\n                                ");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Closes equity-info, equity__content and equity, in the reverse order of opening.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(118, "<div class=\"m-modal__empty\" b-3pod2s3j9h><div class=\"m-modal__empty-text\" b-3pod2s3j9h>没有权益信息</div></div>");
            }
            // Closes the body div, which is open on both the loaded and the empty branch.
            builder.CloseElement();
            builder.AddMarkupContent(119, "\r\n    ");

            // footer
            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "m-modal__footer");
            builder.AddAttribute(122, "b-3pod2s3j9h");
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(125, "b-3pod2s3j9h");
            builder.OpenElement(126, "button");
            builder.AddAttribute(127, "class", "m-modal__btn m-modal__btn--primary");
            // The "Got it" button closes the dialog the same way as the header icon.
            builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
            builder.AddAttribute(129, "b-3pod2s3j9h");
            builder.AddMarkupContent(130, "知道了");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the root modal div.
            builder.CloseElement();
        }
    }
}
#pragma warning restore 1591
