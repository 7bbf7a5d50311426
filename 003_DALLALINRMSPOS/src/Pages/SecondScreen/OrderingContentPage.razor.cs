/*
 * Renders the customer-facing second screen for an order in progress. The header shows the shop
 * logo and name, followed by either member details or a welcome banner. A left pane lists the
 * ordered dishes, with an optional scale-weight bar above them. A right pane shows the order
 * amount, service fees, a promotion breakdown and the payment totals. Every figure comes from the
 * inherited AmountLogic, and every show/hide switch comes from
 * CurrentSecondScreenConfig.OrderingConfigObj, except the weight bar, which also depends on
 * localConfig and isShowWeigth. OnInitializedAsync fills those two fields and BuildRenderTree
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using System.ComponentModel.DataAnnotations;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    /// <summary>
    /// Second-screen page for the ordering stage. It builds its markup directly in BuildRenderTree
    /// rather than from a template. The sequence numbers passed to the builder identify each call
    /// site so Blazor can match frames between renders, so a number should stay with its call when
    /// code is moved or added.
    /// </summary>
    public class OrderingContentPage : BaseSecondScreenPage, IAsyncDisposable
    {
        /// <summary>
        /// Scope attribute added with no value to every element opened below. The literal markup
        /// strings carry the same attribute name inline, so a change here must also be made in
        /// every one of those strings, or the scoped styles stop matching those elements.
        /// </summary>
        private const string CssScope = "b-ekv8jnglm1";

        /// <summary>
        /// Whether the order-info header may show the electronic weight bar. It stays false until
        /// OnInitializedAsync reads it from the ordering config, and it stays false if that read
        /// throws.
        /// </summary>
        private bool isShowWeigth;
        /// <summary>
        /// Loads the per-device local config and the weight-display switch once, after the base
        /// class has initialised. The base call comes first so the inherited screen config is
        /// available when OrderingConfigObj is read.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            try
            {
                // The local config is looked up by this machine's device serial number, so each
                // till gets its own settings.
                localConfig = DataCache.Instance.GetLocalConfig(RMS.Common.Platforms.WindowsHelper.GetDeviceSn());

                // Any exception in either lookup is swallowed below. If GetLocalConfig throws,
                // localConfig keeps its default instance; if only this read throws, the new config
                // is kept and the weight bar stays hidden.
                isShowWeigth = CurrentSecondScreenConfig.OrderingConfigObj.IsShowWeight;

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Local device config passed to LocalData.IsEnableElectronic during rendering. It starts
        /// as an empty model so that call has an object even when initialisation fails before
        /// assigning it.
        /// </summary>
        PosLocalConfigVModel localConfig = new PosLocalConfigVModel();
        /// <summary>
        /// Runs the base parameter handling and then asks for a re-render, so new data pushed in
        /// through parameters appears on the screen each time parameters are set.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            StateHasChanged();

        }

        /// <summary>
        /// Nothing is released here; the page holds no subscriptions or handles of its own in the
        /// code shown.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Emits the whole page on every render: header, left dish list, then right amount,
        /// promotion and payment panes. All values are recomputed from AmountLogic on each call.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // With no show data or no amount logic, nothing at all is rendered, so the screen is
            // blank rather than showing zero amounts.
            if (CurrentShowData != null && AmountLogic != null)
            {
                // Computed once per render and used twice: for the dish rows and for the item
                // count in the footer.
                List<ShowOrderItemVModel> orderObjs = AmountLogic.GetShowItems();
                var orderConfigObj = CurrentSecondScreenConfig.OrderingConfigObj;
                // A null card means no member is attached to the order; the header then shows the
                // welcome banner and the stored-value prompt is skipped.
                var cardModel = AmountLogic.CardInfo;
                // Takes the logo of the first shop archive only. A missing archive list, an empty
                // list or a null URL all become an empty string, which selects the text
                // placeholder below.
                var shopLogoUrl = DataCache.Instance.ShopArchives?.FirstOrDefault()?.LogoImgUrl ?? "";

                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "b-second-screen-page");
                __builder.AddAttribute(2, "data-flag", "OrderingContentPage");
                __builder.AddAttribute(3, CssScope);

                // header
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "b-second-screen-page__header");
                __builder.AddAttribute(6, CssScope);
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "b-second-screen-page__header-wrapper");
                __builder.AddAttribute(9, CssScope);

                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "b-second-screen-shop");
                __builder.AddAttribute(12, CssScope);
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "class", "b-second-screen-shop__logo");
                __builder.AddAttribute(15, CssScope);
                // A blank or whitespace-only URL shows a plain "LOGO" text placeholder instead of
                // trying to load an image.
                if (StringExtend.IsNullOrWhiteSpace(shopLogoUrl))
                {
                    __builder.AddMarkupContent(16, "<span b-ekv8jnglm1>LOGO</span>");
                }
                else
                {
                    // The logo goes through LocalImgComp with an online source and
                    // download-when-missing set, rather than a plain img tag.
                    __builder.OpenComponent<DALLALIN.RMS.POS.Components.LocalImgComp>(17);
                    __builder.AddComponentParameter(18, "ImgClass", "b-second-screen-shop__logo-image");
                    __builder.AddComponentParameter(19, "IsDownloadWhenNotExists", true);
                    __builder.AddComponentParameter(20, "ImageSource", DALLALIN.RMS.POS.Cores.Models.ImageSource.Online);
                    __builder.AddComponentParameter(21, "ImgSrc", shopLogoUrl);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
                __builder.OpenElement(23, "div");
                __builder.AddAttribute(24, "class", "b-second-screen-shop__name");
                __builder.AddAttribute(25, CssScope);
                // Shop name comes from the global ShopConfig singleton, not from the shop archive
                // that supplied the logo.
                __builder.AddContent(26, ShopConfig.Instance.ShopName);
                __builder.CloseElement();
                __builder.CloseElement();

                // The member panel needs both a card and at least one of the two member switches.
                // With a card but both switches off, the welcome banner is shown instead, just as
                // when there is no card.
                if (cardModel != null && (orderConfigObj.IsShowNameLevel || orderConfigObj.IsShowAssets))
                {
                    __builder.OpenElement(27, "div");
                    __builder.AddAttribute(28, "class", "b-second-screen-member-wraper");
                    __builder.AddAttribute(29, CssScope);
                    // Greeting, card type and level are shown together as one block under a single
                    // switch.
                    if (orderConfigObj.IsShowNameLevel)
                    {
                        __builder.AddMarkupContent(30, "<img class=\"b-second-screen-member-wraper__img\" src=\"/images/member/member_vip.png\" b-ekv8jnglm1>");
                        __builder.OpenElement(31, "div");
                        __builder.AddAttribute(32, "class", "b-second-screen-member-wraper__name");
                        __builder.AddAttribute(33, CssScope);
                        // Fixed greeting text followed by the member's name.
                        __builder.AddMarkupContent(34, "您好，");
                        __builder.AddContent(35, cardModel.MemberName);
                        __builder.CloseElement();
                        __builder.OpenElement(37, "div");
                        __builder.AddAttribute(38, "class", "b-second-screen-member-wraper__tag");
                        __builder.AddAttribute(39, CssScope);
                        __builder.AddContent(40, cardModel.CardTypeName);
                        __builder.CloseElement();
                        __builder.OpenElement(42, "div");
                        __builder.AddAttribute(43, "class", "b-second-screen-member-wraper__tag");
                        __builder.AddAttribute(44, CssScope);
                        __builder.AddContent(45, cardModel.LevelName);
                        __builder.CloseElement();
                    }
                    // Assets row: stored balance with a currency sign, points, and coupon count,
                    // separated by divider elements.
                    if (orderConfigObj.IsShowAssets)
                    {
                        __builder.OpenElement(46, "div");
                        __builder.AddAttribute(47, "class", "b-second-screen-member-accout");
                        __builder.AddAttribute(48, CssScope);

                        __builder.OpenElement(49, "div");
                        __builder.AddAttribute(50, "class", "b-second-screen-member-accout__item b-second-screen-member-accout__item--money");
                        __builder.AddAttribute(51, CssScope);
                        __builder.OpenElement(52, "span");
                        __builder.AddAttribute(53, CssScope);
                        __builder.AddMarkupContent(54, "余额:￥");
                        // Balance is written as the raw value with no formatting applied here, so
                        // a decimal such as 12.50 renders however AddContent converts it to text.
                        __builder.AddContent(55, cardModel.ActualMoney);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(56, "<div class=\"b-second-screen-member-accout__line\" b-ekv8jnglm1></div>");

                        __builder.OpenElement(57, "div");
                        __builder.AddAttribute(58, "class", "b-second-screen-member-accout__item");
                        __builder.AddAttribute(59, CssScope);
                        __builder.OpenElement(60, "span");
                        __builder.AddAttribute(61, CssScope);
                        __builder.AddMarkupContent(62, "积分:");
                        __builder.AddContent(63, cardModel.Score);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(64, "<div class=\"b-second-screen-member-accout__line\" b-ekv8jnglm1></div>");

                        __builder.OpenElement(65, "div");
                        __builder.AddAttribute(66, "class", "b-second-screen-member-accout__item");
                        __builder.AddAttribute(67, CssScope);
                        __builder.OpenElement(68, "span");
                        __builder.AddAttribute(69, CssScope);
                        __builder.AddMarkupContent(70, "优惠券:");
                        __builder.AddContent(71, cardModel.CouponCount);
                        __builder.AddMarkupContent(72, "张");
                        __builder.CloseElement();
                        __builder.CloseElement();

                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                else
                {
                    // Fixed welcome image and thank-you message used whenever the member panel is
                    // not shown.
                    __builder.AddMarkupContent(73, "<div class=\"b-second-screen-welcome\" b-ekv8jnglm1><img class=\"b-second-screen-welcome__icon\" src=\"/images/second_screen/welcome.png\" b-ekv8jnglm1>\r\n                        <span b-ekv8jnglm1>欢迎光临，感谢您的光临，期待再次为您服务！</span></div>");
                }
                __builder.CloseElement();
                __builder.CloseElement();

                // body
                __builder.OpenElement(75, "div");
                __builder.AddAttribute(76, "class", "b-second-screen-page__body");
                __builder.AddAttribute(77, CssScope);

                __builder.OpenElement(78, "div");
                __builder.AddAttribute(79, "class", "b-second-screen-page__body-left");
                __builder.AddAttribute(80, CssScope);
                __builder.OpenElement(81, "div");
                __builder.AddAttribute(82, "class", "b-second-screen-order-info");
                __builder.AddAttribute(83, CssScope);

                // The weight bar needs both the ordering-config switch and the electronic scale
                // being enabled in this device's local config. Either one being false hides the
                // whole header row.
                if (isShowWeigth && LocalData.IsEnableElectronic(localConfig))
                {
                    __builder.OpenElement(84, "div");
                    __builder.AddAttribute(85, "class", "b-second-screen-order-info__header");
                    __builder.AddAttribute(86, CssScope);
                    __builder.OpenElement(87, "div");
                    __builder.AddAttribute(88, "class", "wight-wrapper");
                    __builder.AddAttribute(89, CssScope);
                    __builder.OpenComponent<SecondScreenElectronicBarComp>(90);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                __builder.OpenElement(91, "div");
                __builder.AddAttribute(92, "class", "b-second-screen-order-info__body");
                __builder.AddAttribute(93, CssScope);
                // An order with no show items renders the empty-state text instead of the table
                // and its header row.
                if (AmountLogic != null && orderObjs.Count > 0)
                {
                    __builder.OpenElement(94, "div");
                    __builder.AddAttribute(95, "class", "b-second-screen-dish-layout");
                    __builder.AddAttribute(96, CssScope);

                    __builder.OpenElement(97, "div");
                    __builder.AddAttribute(98, "class", "b-second-screen-dish-layout__th");
                    __builder.AddAttribute(99, CssScope);
                    __builder.AddMarkupContent(100, "<div class=\"b-second-screen-dish-layout__col\" b-ekv8jnglm1>名称</div>");
                    // The unit-price column header is tied to the same switch passed to each row
                    // as ShowDishPrice, so header and cells stay aligned.
                    if (orderConfigObj.IsShowDishPrice)
                    {
                        __builder.AddMarkupContent(101, "<div class=\"b-second-screen-dish-layout__col\" b-ekv8jnglm1>单价</div>");
                    }
                    __builder.AddMarkupContent(102, "<div class=\"b-second-screen-dish-layout__col\" b-ekv8jnglm1>数量</div>");
                    __builder.AddMarkupContent(103, "<div class=\"b-second-screen-dish-layout__col\" b-ekv8jnglm1>小计</div>");
                    __builder.CloseElement();

                    __builder.OpenElement(105, "div");
                    __builder.AddAttribute(106, "class", "b-second-screen-dish-layout__tbody j-mouse-y-scroll j-wheel-y-scroll");
                    __builder.AddAttribute(107, CssScope);
                    // The complete order item list is handed to every row alongside that row's own
                    // item.
                    var allItems = AmountLogic.OrderItems;
                    foreach (var fooItem in orderObjs)
                    {
                        // Each show item is represented on screen by its first origin item only.
                        var firItem = fooItem.FirstOriginItem;
                        // A row is drawn only for a plain dish whose multi, cohere, package and
                        // buffet flags are all not Passed. Items with any of those flags at
                        // Passed, and every non-dish item type, are left out of the list.
                        if (firItem.MultiFlag != OrderDishMultiFlag.Passed
                            && firItem.CohereFlag != OrderDishCohereFlag.Passed
                            && firItem.PackageFlag != OrderDishPackageFlag.Passed
                            && firItem.BuffetFlag != OrderDishBuffetFlag.Passed
                            && firItem.ItemType == OrderDishItemType.Dish)
                        {
                            // Row rendering itself is done by SecondScreenOrderItemShowComp. This
                            // page only filters the rows and passes the item, the full item list
                            // and the price switch.
                            __builder.OpenComponent<SecondScreenOrderItemShowComp>(108);
                            __builder.AddComponentParameter(109, "Item", firItem);
                            __builder.AddComponentParameter(110, "AllItems", allItems);
                            __builder.AddComponentParameter(111, "ShowDishPrice", orderConfigObj.IsShowDishPrice);
                            __builder.CloseComponent();
                        }
                    }
                    __builder.CloseElement();

                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddMarkupContent(112, "<div class=\"m-empty\" b-ekv8jnglm1><span class=\"m-empty__text\" b-ekv8jnglm1>暂无数据</span></div>");
                }
                __builder.CloseElement();

                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(114, "div");
                __builder.AddAttribute(115, "class", "b-second-screen-page__body-right");
                __builder.AddAttribute(116, CssScope);
                __builder.OpenElement(117, "div");
                __builder.AddAttribute(118, "class", "b-second-screen-common-layout");
                __builder.AddAttribute(119, CssScope);
                __builder.OpenElement(120, "div");
                __builder.AddAttribute(121, "class", "b-second-screen-common-layout__body j-mouse-y-scroll j-wheel-y-scroll");
                __builder.AddAttribute(122, CssScope);

                // order amount
                __builder.OpenElement(123, "div");
                __builder.AddAttribute(124, "class", "b-second-screen-pay-part");
                __builder.AddAttribute(125, CssScope);
                __builder.OpenElement(126, "div");
                __builder.AddAttribute(127, "class", "b-second-screen-pay-part__title");
                __builder.AddAttribute(128, CssScope);
                __builder.OpenElement(129, "div");
                __builder.AddAttribute(130, CssScope);
                __builder.AddMarkupContent(131, "<span class=\"b-second-screen-pay-part__title-label\" b-ekv8jnglm1>订单金额</span>");
                __builder.OpenElement(132, "span");
                __builder.AddAttribute(133, "class", "b-second-screen-pay-part__title-desc");
                __builder.AddAttribute(134, CssScope);
                __builder.AddContent(135, "(");
                // The item count in the title is the number of service fees plus one for the dish
                // amount row. For example, two fees show "(3项)", and no fees or a null fee list
                // shows "(1项)".
                __builder.AddContent(136, (AmountLogic?.OrderFees?.Count ?? 0) + 1);
                __builder.AddMarkupContent(137, "项)");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(139, "div");
                __builder.AddAttribute(140, "class", "b-second-screen-pay-part__title-value");
                __builder.AddAttribute(141, CssScope);
                __builder.OpenElement(142, "span");
                __builder.AddAttribute(143, "class", "b-cn-money");
                __builder.AddAttribute(144, CssScope);
                // Order total is the consumption's total origin amount, falling back to zero when
                // the consumption is null. The footer repeats the same value.
                __builder.AddContent(145, AmountLogic?.Consumption?.TotalOriginAmount ?? decimal.Zero);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(147, "div");
                __builder.AddAttribute(148, "class", "b-second-screen-pay-part__content");
                __builder.AddAttribute(149, CssScope);
                __builder.OpenElement(150, "div");
                __builder.AddAttribute(151, "class", "b-second-screen-pay-bill");
                __builder.AddAttribute(152, CssScope);
                __builder.OpenElement(153, "div");
                __builder.AddAttribute(154, "class", "b-second-screen-pay-bill__row b-second-screen-pay-bill__row--discount");
                __builder.AddAttribute(155, CssScope);
                __builder.AddMarkupContent(156, "<span class=\"b-second-screen-pay-bill__item\" b-ekv8jnglm1>菜品金额</span>");
                __builder.OpenElement(157, "span");
                __builder.AddAttribute(158, "class", "b-second-screen-pay-bill__price b-cn-money");
                __builder.AddAttribute(159, CssScope);
                // Dish amount row uses the origin sale amount of the items, shown as the first
                // line of the bill before any fees.
                __builder.AddContent(160, AmountLogic?.Consumption?.ItemOriginSaleAmount ?? decimal.Zero);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                // One OrderServiceFeeComp is rendered per fee in list order. A null or empty fee
                // list renders no fee rows.
                if (AmountLogic?.OrderFees?.Count > 0)
                {
                    foreach (var item in AmountLogic.OrderFees)
                    {
                        __builder.OpenComponent<OrderServiceFeeComp>(161);
                        __builder.AddComponentParameter(162, "ServiceFee", item);
                        __builder.CloseComponent();
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();

                // promotions
                if (AmountLogic?.ConsumptionPromos?.Count > 0)
                {
                    // The promotions section appears only when the raw promotion list is
                    // non-empty. The rows themselves, and the count in the title, come from
                    // GetSettlePromoSummary rather than from that raw list.
                    var data = AmountLogic.GetSettlePromoSummary();
                    __builder.OpenElement(163, "div");
                    __builder.AddAttribute(164, "class", "b-second-screen-pay-part");
                    __builder.AddAttribute(165, CssScope);
                    __builder.OpenElement(166, "div");
                    __builder.AddAttribute(167, "class", "b-second-screen-pay-part__title");
                    __builder.AddAttribute(168, CssScope);
                    __builder.OpenElement(169, "div");
                    __builder.AddAttribute(170, CssScope);
                    __builder.AddMarkupContent(171, "<span class=\"b-second-screen-pay-part__title-label\" b-ekv8jnglm1>优惠金额</span>");
                    __builder.OpenElement(172, "span");
                    __builder.AddAttribute(173, "class", "b-second-screen-pay-part__title-desc");
                    __builder.AddAttribute(174, CssScope);
                    __builder.AddContent(175, "(");
                    // Title count is the number of summary entries. For coupons this can differ
                    // from the number of rows drawn, because coupon rows are produced per group
                    // further down.
                    __builder.AddContent(176, data.Count);
                    __builder.AddMarkupContent(177, "项)");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(179, "div");
                    __builder.AddAttribute(180, "class", "b-second-screen-pay-part__title-value");
                    __builder.AddAttribute(181, CssScope);
                    __builder.OpenElement(182, "span");
                    __builder.AddAttribute(183, CssScope);
                    // The minus sign is shown only for a strictly positive promotion total. For
                    // example, 12.50 renders as "-12.50", while 0 and -3 show no sign and render
                    // as 0 and 3, because the value is passed through Math.Abs.
                    __builder.AddContent(184, AmountLogic?.Consumption?.TotalPromoAmountExcludeOther > 0 ? "-" : "");
                    __builder.CloseElement();
                    __builder.OpenElement(186, "span");
                    __builder.AddAttribute(187, "class", "b-cn-money");
                    __builder.AddAttribute(188, CssScope);
                    __builder.AddContent(189, Math.Abs(AmountLogic?.Consumption?.TotalPromoAmountExcludeOther ?? decimal.Zero));
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();

                    __builder.OpenElement(191, "div");
                    __builder.AddAttribute(192, "class", "b-second-screen-pay-part__content");
                    __builder.AddAttribute(193, CssScope);

                    // Ensures coupon groups are rendered only once: the first coupon summary entry
                    // draws every coupon group, and any later coupon entries in the summary are
                    // skipped.
                    var hasHandledGroup = false;
                    foreach (var item in data)
                    {
                        if (item.PromoType == OrderPromoType.Coupon)
                        {
                            if (!hasHandledGroup)
                            {
                                hasHandledGroup = true;
                                // Coupon groups are built from the raw ConsumptionPromos, not from
                                // the summary, keyed by ExtraVm.CouponGroupId. Each group becomes
                                // one bill row.
                                foreach (var (key, groupData) in AmountLogic.ConsumptionPromos.Where(t => t.PromoType == OrderPromoType.Coupon)
                                    .GroupBy(g => g.ExtraVm.CouponGroupId).ToDictionary(g => g.Key, g => g.ToList()))
                                {
                                    // The first promotion in each group supplies the activity
                                    // name, the coupon type and the sign test for the whole row.
                                    var firstGroup = groupData.FirstOrDefault();
                                    string groupItemName = string.Empty;

                                    // Coupon type 3001003 counts usage by summing CurrentUseNum
                                    // and labels it in portions; every other type counts the
                                    // promotion entries and labels them as sheets. For example,
                                    // three entries with use numbers 1, 2 and 1 give "使用4份" for
                                    // that type and "使用3张" otherwise.
                                    if (firstGroup.CouponType == 3001003)
                                    {
                                        groupItemName = $"{firstGroup.ActivityName}(使用{groupData.Sum(g => g.CurrentUseNum)}份)";
                                    }
                                    else
                                    {
                                        groupItemName = $"{firstGroup.ActivityName}(使用{groupData.Count()}张)";
                                    }
                                    // Row amount is the sum of TotalPromoAmount over all
                                    // promotions in the group.
                                    var groupTotalAmount = groupData.Sum(t => t.TotalPromoAmount);
                                    // Only a group whose total is exactly zero gets a reason
                                    // appended, and the reason text is read from the summary entry
                                    // that triggered the grouping. Every zero-total group in this
                                    // pass therefore shows that same entry's reason, in square
                                    // brackets after the name.
                                    if (groupTotalAmount == decimal.Zero && item.ExtraVm != null && item.ExtraVm.PromoInfoVm is not null)
                                    {
                                        var notUserReason = item.ExtraVm.PromoInfoVm.NotUseReason;
                                        if (!notUserReason.IsNullOrWhiteSpace())
                                        {
                                            groupItemName += $"[{notUserReason}]";
                                        }
                                    }

                                    __builder.OpenElement(194, "div");
                                    __builder.AddAttribute(195, "class", "b-second-screen-pay-bill");
                                    __builder.AddAttribute(196, CssScope);
                                    __builder.OpenElement(197, "div");
                                    __builder.AddAttribute(198, "class", "b-second-screen-pay-bill__row b-second-screen-pay-bill__row--discount");
                                    __builder.AddAttribute(199, CssScope);
                                    __builder.OpenElement(200, "span");
                                    __builder.AddAttribute(201, "class", "b-second-screen-pay-bill__item");
                                    __builder.AddAttribute(202, CssScope);
                                    __builder.OpenElement(203, "span");
                                    __builder.AddAttribute(204, "class", "b-second-screen-pay-bill__item-control");
                                    __builder.AddAttribute(205, CssScope);
                                    // The group label is clipped to one line by TextEllipsis, with
                                    // the full text supplied separately so it can still be shown
                                    // in full.
                                    __builder.OpenComponent<DALLALIN.RMS.POS.Components.TextEllipsis>(206);
                                    __builder.AddComponentParameter(207, "Lines", 1);
                                    __builder.AddComponentParameter(208, "FullText", groupItemName);
                                    // The child content is built by its own nested builder, so
                                    // sequence 210 only needs to be unique within that fragment.
                                    __builder.AddAttribute(209, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(210, groupItemName)));
                                    __builder.CloseComponent();
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                    __builder.OpenElement(212, "span");
                                    __builder.AddAttribute(213, "class", "b-second-screen-pay-bill__price");
                                    __builder.AddAttribute(214, CssScope);
                                    // The minus sign depends on the first promotion's own amount
                                    // being zero or more, while the figure shown is the absolute
                                    // group total. A zero group therefore shows "-0".
                                    if (firstGroup.TotalPromoAmount >= 0)
                                    {
                                        __builder.AddMarkupContent(215, "<span b-ekv8jnglm1>-</span>");
                                    }
                                    __builder.OpenElement(216, "span");
                                    __builder.AddAttribute(217, "class", "b-cn-money");
                                    __builder.AddAttribute(218, CssScope);
                                    __builder.AddContent(219, Math.Abs(groupTotalAmount));
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                }
                            }
                        }
                        else
                        {
                            // Non-coupon summary entries get one row each, with the activity name
                            // and amount taken directly from the entry.
                            __builder.OpenElement(220, "div");
                            __builder.AddAttribute(221, "class", "b-second-screen-pay-bill__row b-second-screen-pay-bill__row--discount");
                            __builder.AddAttribute(222, CssScope);
                            __builder.OpenElement(223, "span");
                            __builder.AddAttribute(224, "class", "b-second-screen-pay-bill__item");
                            __builder.AddAttribute(225, CssScope);
                            // Entries tied to an equities card (any id above zero) get an extra
                            // tag in front of the activity name.
                            if (item.EquitiesCardId > 0)
                            {
                                __builder.AddMarkupContent(226, "<span class=\"b-second-screen-pay-bill__tag b-second-screen-pay-bill__tag--equities-card\" b-ekv8jnglm1>权益卡</span>");
                            }
                            __builder.OpenElement(227, "span");
                            __builder.AddAttribute(228, "class", "b-second-screen-pay-bill__item-control");
                            __builder.AddAttribute(229, CssScope);
                            __builder.AddContent(230, item.ActivityName);
                            __builder.CloseElement();
                            __builder.CloseElement();
                            __builder.OpenElement(232, "span");
                            __builder.AddAttribute(233, "class", "b-second-screen-pay-bill__price");
                            __builder.AddAttribute(234, CssScope);
                            // A zero or positive amount gets a minus sign. A negative amount shows
                            // no minus; if its promo code is 1000101, it gets a rounding tag in
                            // place of the sign. For example, 0.40 renders as "-0.40", and -0.30
                            // with that code shows the tag followed by 0.30.
                            if (item.TotalPromoAmount >= 0)
                            {
                                __builder.AddMarkupContent(235, "<span b-ekv8jnglm1>-</span>");
                            }
                            else if ((int)item.PromoCode == 1000101)
                            {
                                __builder.AddMarkupContent(236, "<span class=\"b-second-screen-pay-bill__round-tag\" b-ekv8jnglm1>取整</span>");
                            }
                            __builder.OpenElement(237, "span");
                            __builder.AddAttribute(238, "class", "b-cn-money");
                            __builder.AddAttribute(239, CssScope);
                            // The absolute value is shown, so the direction of the amount is
                            // conveyed only by the sign or tag chosen above.
                            __builder.AddContent(240, Math.Abs(item.TotalPromoAmount));
                            __builder.CloseElement();
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                    }

                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();

                // footer
                __builder.OpenElement(242, "div");
                __builder.AddAttribute(243, "class", "b-second-screen-common-layout__footer");
                __builder.AddAttribute(244, CssScope);

                // 储值优惠提示
                if (cardModel != null && orderConfigObj.IsShowStoredDiscount && cardModel.ActualMoney < AmountLogic?.TotalObligationAmount)
                {
                    // The stored-value prompt needs a member card, its switch on, and a balance
                    // below the amount still owed. For example, a balance of 50 against 80 owed
                    // shows RechargeStoreRuleComp, while a balance of 80 or more hides it.
                    __builder.OpenElement(245, "div");
                    __builder.AddAttribute(246, "class", "b-second-screen-member-balance ");
                    __builder.AddAttribute(247, CssScope);
                    __builder.OpenElement(248, "div");
                    __builder.AddAttribute(249, "class", "b-second-screen-member-balance__tip");
                    __builder.AddAttribute(250, CssScope);
                    __builder.OpenComponent<RechargeStoreRuleComp>(251);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                __builder.OpenElement(252, "div");
                __builder.AddAttribute(253, "class", "b-second-screen-pay-total");
                __builder.AddAttribute(254, CssScope);

                __builder.OpenElement(255, "div");
                __builder.AddAttribute(256, "class", "b-second-screen-pay-total__item");
                __builder.AddAttribute(257, CssScope);
                __builder.OpenElement(258, "div");
                __builder.AddAttribute(259, "class", "b-second-screen-pay-total__item-label");
                __builder.AddAttribute(260, CssScope);
                __builder.AddMarkupContent(261, "商品（共 ");
                __builder.OpenElement(262, "span");
                __builder.AddAttribute(263, "class", "pay-total__dish");
                __builder.AddAttribute(264, CssScope);
                // The dish count uses its own filter: dishes that are not package-Passed and have
                // IsReturn equal to 0. It does not check the multi, cohere or buffet flags, so it
                // can differ from the number of rows drawn on the left.
                __builder.AddContent(265, orderObjs.Where(t => t.FirstOriginItem.PackageFlag != OrderDishPackageFlag.Passed && t.FirstOriginItem.ItemType == OrderDishItemType.Dish && t.FirstOriginItem.IsReturn == 0).Count());
                __builder.AddMarkupContent(266, " 项");
                __builder.CloseElement();
                __builder.AddMarkupContent(267, "）");
                __builder.CloseElement();
                __builder.OpenElement(269, "div");
                __builder.AddAttribute(270, "class", "b-second-screen-pay-total__item-value");
                __builder.AddAttribute(271, CssScope);
                __builder.OpenElement(272, "span");
                __builder.AddAttribute(273, "class", "b-cn-money");
                __builder.AddAttribute(274, CssScope);
                // The footer line repeats the order total from the amount header, with the same
                // zero fallback.
                __builder.AddContent(275, AmountLogic?.Consumption?.TotalOriginAmount ?? decimal.Zero);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(277, "div");
                __builder.AddAttribute(278, "class", "b-second-screen-pay-total__item");
                __builder.AddAttribute(279, CssScope);
                __builder.AddMarkupContent(280, "<div class=\"b-second-screen-pay-total__item-label\" b-ekv8jnglm1>应付</div>");
                __builder.OpenElement(281, "div");
                __builder.AddAttribute(282, "class", "b-second-screen-pay-total__item-value");
                __builder.AddAttribute(283, CssScope);
                __builder.OpenElement(284, "span");
                __builder.AddAttribute(285, "class", "b-cn-money");
                __builder.AddAttribute(286, CssScope);
                // Amount payable is read directly from AmountLogic. Unlike the values above there
                // is no null fallback, which relies on the non-null check at the top of this
                // method.
                __builder.AddContent(287, AmountLogic.NeedPayAmount);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(289, "div");
                __builder.AddAttribute(290, "class", "b-second-screen-pay-total__item b-second-screen-pay-total__item--highlight");
                __builder.AddAttribute(291, CssScope);
                __builder.AddMarkupContent(292, "<div class=\"b-second-screen-pay-total__item-label\" b-ekv8jnglm1>\r\n                                    已付金额\r\n                                </div>");
                __builder.OpenElement(293, "div");
                __builder.AddAttribute(294, "class", "b-second-screen-pay-total__item-value");
                __builder.AddAttribute(295, CssScope);
                __builder.OpenElement(296, "span");
                __builder.AddAttribute(297, "class", "b-cn-money");
                __builder.AddAttribute(298, CssScope);
                // Paid amount sums PaidAmount over successful payments only. For example, a 30
                // payment that succeeded and a 20 payment that failed show 30.
                __builder.AddContent(299, AmountLogic.Pays.Where(t => t.Pay.IsSuccessPay).Sum(t => t.Pay.PaidAmount));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                // The highlighted "please pay" line appears only while something is still owed. At
                // zero or below it is omitted entirely.
                if (AmountLogic.TotalObligationAmount > decimal.Zero)
                {
                    __builder.OpenElement(300, "div");
                    __builder.AddAttribute(301, "class", "b-second-screen-pay-total__item b-second-screen-pay-total__item--highlight");
                    __builder.AddAttribute(302, CssScope);
                    __builder.AddMarkupContent(303, "<div class=\"b-second-screen-pay-total__item-label\" b-ekv8jnglm1>\r\n                                        请付款\r\n                                    </div>");
                    __builder.OpenElement(304, "div");
                    __builder.AddAttribute(305, "class", "b-second-screen-pay-total__item-value");
                    __builder.AddAttribute(306, CssScope);
                    __builder.OpenElement(307, "span");
                    __builder.AddAttribute(308, "class", "b-cn-money");
                    __builder.AddAttribute(309, CssScope);
                    // Shows the same outstanding amount that the stored-value prompt above
                    // compares against the member balance.
                    __builder.AddContent(310, AmountLogic.TotalObligationAmount);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
