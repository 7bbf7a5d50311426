/*
 * Builds the ordering and settlement page's whole markup by hand in a render tree: a header with
 * back button, table or group details and dish search; a left panel with member, batch and
 * order-list controls plus shortcut actions; and a right panel holding either the dish list or the
 * settlement component. Which branches render depends on the current consumption service's order
 * logic and on orderDishInteractive.PageType, where 1 shows the ordering view and 2 turns on the
 * settlement functions. Clicks and value changes are wired back to this page's methods or to
 * orderDishInteractive. Component references are captured into fields so the page's other partial
 * code can call into the child components later.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.GeneralPager;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.GeneralPager;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using System.Diagnostics.CodeAnalysis;
using DALLALIN.RMS.POS.Cores.ZhiPan;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// 点菜页面
    /// </summary>
    public partial class OrderDishPage : BaseDialog<OrderDishPageResult>, IOrderDishInteractive
    {
        /// <summary>
        /// Each sequence number is a fixed literal tied to its place in this method, and Blazor's
        /// diff matches frames between renders by it. When editing, keep the numbers constant,
        /// unique and increasing, and never compute them at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The null-conditional chain yields null when there is no consumption service or order
            // logic. A null count then fails the "> 0" test below, just as zero does.
            int? usedCount = consumptionService?.OrderLogic?.PromoActivityUsedCount();
            decimal promoActivityPromoAmount = 0m;
            bool hasCanUsedPromoActivity = false;
            // Only one promo value is worked out per render. When an activity is already applied,
            // its total discount is computed and hasCanUsedPromoActivity stays false. Otherwise
            // only the availability flag is checked and the amount stays 0.
            if (usedCount > 0)
            {
                // Reaching this branch means usedCount was non-null, so consumptionService and
                // OrderLogic are non-null here. Example: two PromoActivity entries of 3.50 and
                // 1.25 sum to 4.75 before ToFixed(2), and promos of other types are ignored.
                promoActivityPromoAmount = consumptionService.OrderLogic.ConsumptionPromos
                    .Where(t => t.PromoType == DALLALIN.RMS.BusinessLogicCommon.Enums.OrderPromoType.PromoActivity)
                    .Sum(t => t.TotalPromoAmount)
                    .ToFixed(2);
            }
            else
            {
                // Defaults to false when the service or order logic is missing.
                hasCanUsedPromoActivity = consumptionService?.OrderLogic?.HasCanUsePromoActivity() ?? false;
            }

            // The root section carries the page flag. All header and main content is nested inside
            // it, so the final CloseElement of the method must stay paired with this one.
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page m-page");
            // The background is written inline as a JPEG data URI only when bgImageBase64 has
            // content. A blank value emits an empty style, so the stylesheet background applies.
            builder.AddAttribute(2, "style", !bgImageBase64.IsNullOrWhiteSpace() ? "background-image:url('data:image/jpeg;base64," + bgImageBase64 + "')" : "");
            builder.AddAttribute(3, "data-flag", "OrderDishPage");
            // This bare attribute marks the element for the page's scoped stylesheet. Every
            // element added here needs the same attribute, or the page's isolated styles will not
            // match it.
            builder.AddAttribute(4, "b-ae60anrmeu");

            builder.OpenElement(5, "header");
            builder.AddAttribute(6, "class", "page__header");
            builder.AddAttribute(7, "b-ae60anrmeu");
            builder.OpenElement(8, "nav");
            builder.AddAttribute(9, "class", "m-navbar navbar");
            builder.AddAttribute(10, "b-ae60anrmeu");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-navbar__left");
            builder.AddAttribute(13, "b-ae60anrmeu");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-navbar__menu");
            // The back button is always rendered, even when there is no consumption service, so
            // the page can be left in any state.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.AddAttribute(17, "b-ae60anrmeu");
            builder.AddMarkupContent(18, "<i class=\"iconfont icon-back\" b-ae60anrmeu></i>\r\n                    ");
            builder.AddMarkupContent(19, "<span b-ae60anrmeu>返回</span>");
            builder.CloseElement();

            // Without a consumption service the whole title, people and group area is skipped.
            // Only the back button and, on PageType 1, the search box remain on the left side.
            if (consumptionService != null)
            {
                // A single (non-group) order shows its table names, banquet count, floor and
                // people count. A group order instead shows the group name, a picker for the
                // selected order and the group's ordering range.
                if (!consumptionService.OrderLogic.IsGroupOrder)
                {
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "m-navbar__title");
                    builder.AddAttribute(22, "b-ae60anrmeu");

                    builder.OpenElement(23, "span");
                    builder.AddAttribute(24, "b-ae60anrmeu");
                    // Each order contributes its display table name, with a missing Order giving
                    // an empty entry. For tables "A1" and "A2" the title reads "A1、A2", and with
                    // no orders it is empty.
                    var tableNames = consumptionService?.OrderLogic?.Orders?.Select(t => t.Order?.DisplayTableName ?? "") ?? Array.Empty<string>();
                    builder.AddContent(25, string.Join("、", tableNames));
                    builder.CloseElement();

                    // IsBanquet is compared to 1, so any other value, or a null anywhere in the
                    // chain, hides the banquet count.
                    if (consumptionService?.OrderLogic?.MainOrder?.Order?.IsBanquet == 1)
                    {
                        builder.OpenElement(26, "span");
                        builder.AddAttribute(27, "b-ae60anrmeu");
                        builder.AddContent(28, "(");
                        builder.AddContent(29, consumptionService.OrderLogic.MainOrder.Order.TableBanquetNum);
                        builder.AddMarkupContent(30, "席)");
                        builder.CloseElement();
                    }

                    // The floor name is shown only when more than one floor is loaded, since with
                    // a single floor it adds nothing.
                    if (floors.Count > 1)
                    {
                        builder.OpenElement(31, "span");
                        builder.AddAttribute(32, "b-ae60anrmeu");
                        builder.AddContent(33, "(");
                        builder.AddContent(34, consumptionService.OrderLogic.MainOrder.Order.FloorName);
                        builder.AddContent(35, ")");
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.AddMarkupContent(36, "\r\n                        ");
                    builder.OpenElement(37, "div");
                    builder.AddAttribute(38, "class", "m-navbar__people");
                    // Tapping the people count opens the order-info change flow on
                    // orderDishInteractive. The count shown is the selected order's, not a group
                    // total.
                    builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.StandartChangeOrderInfo));
                    builder.AddAttribute(40, "b-ae60anrmeu");
                    builder.AddMarkupContent(41, "<i class=\"iconfont icon-renshu\" b-ae60anrmeu></i>\r\n                            ");
                    builder.OpenElement(42, "span");
                    builder.AddAttribute(43, "b-ae60anrmeu");
                    builder.AddContent(44, consumptionService.OrderLogic.SelectedOrder.Order.PeopleNum);
                    builder.AddMarkupContent(45, "人");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(46, "div");
                    builder.AddAttribute(47, "class", "m-navbar__dining-table-groups");
                    builder.AddAttribute(48, "b-ae60anrmeu");
                    builder.OpenElement(49, "span");
                    builder.AddAttribute(50, "b-ae60anrmeu");
                    builder.AddContent(51, consumptionService.OrderLogic.MainOrder.Order.GroupName);
                    builder.CloseElement();
                    if (consumptionService.OrderLogic.IsGroupOrder)
                    {
                        builder.AddMarkupContent(52, "<span b-ae60anrmeu>(共</span>\r\n                                ");
                        builder.OpenElement(53, "span");
                        builder.AddAttribute(54, "class", "m-navbar__dining-table-groups--highlight");
                        builder.AddAttribute(55, "b-ae60anrmeu");
                        // The highlighted number is the count of orders in the group, shown as the
                        // table count.
                        builder.AddContent(56, consumptionService.OrderLogic.Orders.Count);
                        builder.CloseElement();
                        builder.AddMarkupContent(57, "\r\n                                ");
                        builder.AddMarkupContent(58, "<span b-ae60anrmeu>桌)</span>");
                    }
                    builder.CloseElement();

                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "class", "m-navbar__order-about");
                    builder.AddAttribute(61, "b-ae60anrmeu");

                    builder.OpenElement(62, "div");
                    builder.AddAttribute(63, "class", "m-navbar__selected-order");
                    builder.AddAttribute(64, "b-ae60anrmeu");
                    // The dropdown is keyed by order Id as a string. Value is rebuilt from the
                    // selected order each render, so it stays in step after SetSelectGroupOrder
                    // changes the selection.
                    builder.OpenComponent<Dropdown<string>>(65);
                    builder.AddComponentParameter(66, "class", "m-navbar__selected-order-bs-dropdown");
                    builder.AddComponentParameter(67, "Items", groupOrders);
                    builder.AddComponentParameter(68, "Value", consumptionService.OrderLogic.SelectedOrder.Order.Id.ToStr());
                    builder.AddComponentParameter(69, "OnValueChanged", new Func<string, Task>(SetSelectGroupOrder));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.AddMarkupContent(70, "\r\n                            ");
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "m-navbar__people");
                    builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.StandartChangeOrderInfo));
                    builder.AddAttribute(74, "b-ae60anrmeu");
                    builder.AddMarkupContent(75, "<i class=\"iconfont icon-renshu\" b-ae60anrmeu></i>\r\n                                ");
                    builder.OpenElement(76, "span");
                    builder.AddAttribute(77, "b-ae60anrmeu");
                    builder.AddContent(78, consumptionService.OrderLogic.SelectedOrder.Order.PeopleNum);
                    builder.AddMarkupContent(79, "人");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    // The ordering range applies only in ordering mode (PageType 1). Tapping it
                    // calls SetGroupSaveOrderDishRange to choose which group tables receive the
                    // shopping cart.
                    if (orderDishInteractive.PageType == 1)
                    {
                        // All tables count as chosen only when the chosen-table id count equals
                        // the group's order count. Example: 5 tables with 3 chosen gives false, so
                        // the text reads "部分桌台（3桌）" and the table list is shown.
                        bool isAllTablesOrdered = consumptionService.OrderLogic.GroupOrderedIds.Count == consumptionService.OrderLogic.Orders.Count;
                        builder.OpenElement(80, "div");
                        // The show-table-detail class is added only for a partial range, matching
                        // the extra table-list element rendered below.
                        builder.AddAttribute(81, "class", "m-navbar__dining-table-range " + (isAllTablesOrdered ? "" : "show-table-detail"));
                        builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.SetGroupSaveOrderDishRange));
                        builder.AddAttribute(83, "b-ae60anrmeu");

                        builder.OpenElement(84, "div");
                        builder.AddAttribute(85, "class", "m-navbar__dining-table-range-content");
                        builder.AddAttribute(86, "b-ae60anrmeu");

                        builder.OpenElement(87, "div");
                        builder.AddAttribute(88, "class", "m-navbar__dining-table-range-text");
                        builder.AddAttribute(89, "b-ae60anrmeu");
                        builder.AddMarkupContent(90, "\r\n                                        下单桌台范围:");
                        builder.AddContent(91, isAllTablesOrdered ? "全部桌台" : "部分桌台");
                        builder.AddMarkupContent(92, "（");
                        builder.AddContent(93, consumptionService.OrderLogic.GroupOrderedIds.Count);
                        builder.AddMarkupContent(94, "桌）\r\n                                    ");
                        builder.CloseElement();

                        // The chosen tables' names come as a single value from order logic and are
                        // rendered only when the range is partial.
                        if (!isAllTablesOrdered)
                        {
                            builder.OpenElement(95, "div");
                            builder.AddAttribute(96, "class", "m-navbar__dining-table-range-text m-navbar__dining-table-range-tables");
                            builder.AddAttribute(97, "b-ae60anrmeu");
                            builder.AddContent(98, consumptionService.OrderLogic.GroupShopCartSaveDishTables);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.AddMarkupContent(99, "\r\n                                <i class=\"iconfont icon-detail-link\" b-ae60anrmeu></i>");
                        builder.CloseElement();
                    }
                }
            }

            // The search box exists only in ordering mode. Its keyword field is the same one
            // passed to the dish list as SearchKeyword, so each change re-renders the list with
            // the new text.
            if (orderDishInteractive.PageType == 1)
            {
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "m-navbar-search m-navbar__search");
                builder.AddAttribute(102, "b-ae60anrmeu");

                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "m-navbar-search__content");
                builder.AddAttribute(105, "b-ae60anrmeu");
                builder.OpenComponent<DallalinInput>(106);
                builder.AddComponentParameter(107, "Class", "m-navbar-search__dallalin-input");
                builder.AddComponentParameter(108, "ForceDisabledAutoKeybord", true);
                // Input is capped at 30 characters and uses the on-screen letter keyboard at the
                // bottom right of the screen.
                builder.AddComponentParameter(109, "MaxLength", 30);
                builder.AddComponentParameter(110, "PlaceHolder", "菜品名称、编码、助记码");
                builder.AddComponentParameter(111, "UseInputEvent", true);
                builder.AddComponentParameter(112, "ShowKeyBoard", true);
                builder.AddComponentParameter(113, "KeyBoardType", DALLALIN.RMS.POS.WinForms.Controls.KeyBoardType.字母);
                builder.AddComponentParameter(114, "KeyboardPosition", DALLALIN.RMS.POS.WinForms.KeyboardPosition.ScreenBottomRight);
                // Value and ValueChanged together form a two-way binding on keyword. UseInputEvent
                // is set, so updates arrive as the user types.
                builder.AddComponentParameter(115, "Value", keyword);
                builder.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<string>(this, value => keyword = value));
                // The captured searchInput reference is only assigned when this branch renders, so
                // code using it must not assume it exists outside PageType 1.
                builder.AddComponentReferenceCapture(117, component => searchInput = (DallalinInput)component);
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(118, "\r\n                        ");
                builder.AddMarkupContent(119, "<div class=\"m-navbar-search__suffix\" b-ae60anrmeu><i class=\"iconfont icon-search\" b-ae60anrmeu></i></div>");
                builder.CloseElement();
            }
            // Closes the left navbar block opened for the back button. The right block that
            // follows holds only the shared top-bar component.
            builder.CloseElement();

            builder.AddMarkupContent(120, "\r\n            ");
            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "m-navbar__right");
            builder.AddAttribute(123, "b-ae60anrmeu");
            builder.OpenComponent<TopBarCommonComp>(124);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(125, "\r\n    ");
            builder.OpenElement(126, "main");
            builder.AddAttribute(127, "class", "page__main");
            builder.AddAttribute(128, "b-ae60anrmeu");

            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "page__main-left");
            builder.AddAttribute(131, "b-ae60anrmeu");

            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "order");
            builder.AddAttribute(134, "b-ae60anrmeu");

            // The ZhiPan component and its events exist only when the feature is enabled. The
            // connection status line is added only in ordering mode.
            if (_isZhiPanEnabled)
            {
                if (orderDishInteractive.PageType == 1)
                {
                    builder.OpenElement(135, "div");
                    builder.AddAttribute(136, "class", "order__zhipan-status " + (_isZhiPanConnected ? "is-connected" : "is-disconnected"));
                    builder.AddAttribute(137, "b-ae60anrmeu");
                    builder.AddMarkupContent(138, "<img class=\"order__zhipan-icon\" src=\"/images/setting/intelligent_menu_device.png\" b-ae60anrmeu>\r\n                            ");
                    builder.OpenElement(139, "span");
                    builder.AddAttribute(140, "b-ae60anrmeu");
                    // The status text prefers "智盘已连接" when connected. Otherwise it shows the
                    // stored error message, or "智盘未连接" when that message is blank.
                    builder.AddContent(141, _isZhiPanConnected ? "智盘已连接" : _zhiPanErrMsg.IsNullOrWhiteSpace() ? "智盘未连接" : _zhiPanErrMsg);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Connection changes and tag reads from the device come back through
                // OnZhiPanConnection and OnZhiPanTagRead, which can update the _isZhiPanConnected
                // and _zhiPanErrMsg values read above.
                builder.OpenComponent<ZhiPanComp>(142);
                builder.AddComponentParameter(143, "OnConnectionChanged", EventCallback.Factory.Create<ZhiPanConnectionEventArgs>(this, OnZhiPanConnection));
                builder.AddComponentParameter(144, "OnTagRead", EventCallback.Factory.Create<ZhiPanTagReadEventArgs>(this, OnZhiPanTagRead));
                builder.AddComponentReferenceCapture(145, component => _zhiPanComp = (ZhiPanComp)component);
                builder.CloseComponent();
            }

            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "order__member");
            builder.AddAttribute(148, "b-ae60anrmeu");
            // With a member card present, the button opens member details. Without one, it becomes
            // a login button instead.
            if (consumptionService?.OrderLogic?.CardInfo != null)
            {
                string memberDisplay = string.Empty;
                // CardInfo is cast to CardVModel, so the order logic must hold that type here or
                // the cast throws. The masked mobile is preferred, and the member name is the
                // fallback when no mobile is recorded.
                if (!((CardVModel)consumptionService.OrderLogic.CardInfo).Mobile.IsNullOrWhiteSpace())
                {
                    memberDisplay = ((CardVModel)consumptionService.OrderLogic.CardInfo).EncodeMobile;
                }
                else
                {
                    memberDisplay = ((CardVModel)consumptionService.OrderLogic.CardInfo).MemberName;
                }
                builder.OpenElement(149, "div");
                builder.AddAttribute(150, "class", "order__member-btn");
                builder.AddAttribute(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.MemberDetail));
                builder.AddAttribute(152, "b-ae60anrmeu");
                builder.OpenElement(153, "span");
                builder.AddAttribute(154, "b-ae60anrmeu");
                builder.AddContent(155, memberDisplay);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(156, "div");
                builder.AddAttribute(157, "class", "order__member-btn order__member-btn--login");
                builder.AddAttribute(158, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.MemberLogin));
                builder.AddAttribute(159, "b-ae60anrmeu");
                builder.AddMarkupContent(160, "<i class=\"iconfont icon-member-vip\" b-ae60anrmeu></i>\r\n                            ");
                builder.AddMarkupContent(161, "<span b-ae60anrmeu>会员登录</span>");
                builder.CloseElement();
            }
            builder.AddMarkupContent(162, "<div class=\"order__member-flex\" b-ae60anrmeu></div>\r\n                    ");

            builder.OpenElement(163, "div");
            builder.AddAttribute(164, "class", "order__member-btn");
            builder.AddAttribute(165, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetOrCancelMultiSelect));
            builder.AddAttribute(166, "b-ae60anrmeu");
            // The button label reflects the current batch-selection state, and the same click
            // handler toggles it either way.
            if (orderDishInteractive.IsMultipleSelectItem)
            {
                builder.AddMarkupContent(167, "取消批量\r\n");
            }
            else
            {
                builder.AddMarkupContent(168, "批量操作\r\n");
            }
            builder.CloseElement();

            // Clearing the shopping cart is offered only in ordering mode.
            if (orderDishInteractive.PageType == 1)
            {
                builder.OpenElement(169, "div");
                builder.AddAttribute(170, "class", "order__member-action order__member-action--clear ");
                builder.AddAttribute(171, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.ClearAllShopCartItemItems));
                builder.AddAttribute(172, "b-ae60anrmeu");
                builder.AddMarkupContent(173, "清空");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(174, "\r\n                ");
            builder.OpenComponent<GeneralPagerComp>(175);
            builder.AddComponentParameter(176, "Direction", DALLALIN.RMS.POS.Components.DirectionType.vertical);
            // The vertical pager's child content is the order panel. It receives the promo count,
            // availability flag and discount worked out at the top of this method, so those three
            // values must be computed before this call.
            builder.AddAttribute(177, "ChildContent", RenderOrderPanel(usedCount, hasCanUsedPromoActivity, promoActivityPromoAmount));
            builder.CloseComponent();
            builder.CloseElement();

            // Sequence numbers resume at 383 here. Any new frames in this part must keep the
            // numbers above those already used and still increasing.
            builder.AddMarkupContent(383, "\r\n            ");
            builder.OpenElement(384, "div");
            builder.AddAttribute(385, "class", "operate");
            builder.AddAttribute(386, "b-ae60anrmeu");

            builder.OpenElement(387, "div");
            builder.AddAttribute(388, "class", "b-order-shortcut-action");
            builder.AddAttribute(389, "b-ae60anrmeu");
            // The quantity stepper exists only in ordering mode, so numOperationComp is only
            // assigned when that mode has rendered.
            if (orderDishInteractive.PageType == 1)
            {
                builder.OpenElement(390, "div");
                builder.AddAttribute(391, "class", "b-shortcut-stepper b-order-shortcut-action__shortcut-stepper");
                builder.AddAttribute(392, "b-ae60anrmeu");
                builder.OpenComponent<OrderDishShopCartNumOperationComp>(393);
                builder.AddComponentParameter(394, "OnOpeationClick", EventCallback.Factory.Create<OrderOpeationEventArg>(this, orderDishInteractive.ExecuteOpeation));
                // Stepper operations, like those from the dish list and the settle component, all
                // go to orderDishInteractive.ExecuteOpeation.
                builder.AddComponentReferenceCapture(395, component => numOperationComp = (OrderDishShopCartNumOperationComp)component);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(396, "div");
            builder.AddAttribute(397, "class", "b-order-shortcut-action__actions");
            builder.AddAttribute(398, "b-ae60anrmeu");

            // Both function bars are always rendered and their references always captured. Only
            // IsVisible switches between them: ordering functions for PageType 1 and settlement
            // functions for PageType 2.
            builder.OpenComponent<RestaurantOrderDishFuncComp>(399);
            // The bar calls GetOrderDishFuncDisplay with its list of function types and uses the
            // returned map to decide how each button is displayed.
            builder.AddComponentParameter(400, "GetFuncDisplayInfo", new Func<List<RestaurantOrderDishFuncType>, Dictionary<RestaurantOrderDishFuncType, OrderDishFuncDisplayVModel>>(GetOrderDishFuncDisplay));
            builder.AddComponentParameter(401, "OnFuncClick", EventCallback.Factory.Create<RestaurantOrderDishFuncType>(this, ExecuteOrderDishFunc));
            builder.AddComponentParameter(402, "IsVisible", orderDishInteractive.PageType == 1);
            builder.AddComponentReferenceCapture(403, component => orderDishFuncComp = (RestaurantOrderDishFuncComp)component);
            builder.CloseComponent();

            builder.AddMarkupContent(404, "\r\n                        ");
            builder.OpenComponent<RestaurantSettleFuncComp>(405);
            builder.AddComponentParameter(406, "GetFuncDisplayInfo", new Func<List<RestaurantSettleFuncType>, Dictionary<RestaurantSettleFuncType, OrderDishFuncDisplayVModel>>(GetSettleFuncDisplay));
            builder.AddComponentParameter(407, "OnFuncClick", EventCallback.Factory.Create<RestaurantSettleFuncType>(this, ExecuteSettleFunc));
            builder.AddComponentParameter(408, "IsVisible", orderDishInteractive.PageType == 2);
            builder.AddComponentReferenceCapture(409, component => settleFuncComp = (RestaurantSettleFuncComp)component);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(410, "\r\n        ");
            builder.OpenElement(411, "div");
            builder.AddAttribute(412, "class", "page__main-right");
            builder.AddAttribute(413, "b-ae60anrmeu");
            // In ordering mode the right panel is the dish list. For any other PageType value it
            // is the settlement component.
            if (orderDishInteractive.PageType == 1)
            {
                builder.OpenComponent<DishDataListComp>(414);
                // The list pulls its data through these callbacks instead of receiving fixed
                // values: order quantities per dish, the dish and type lists, the
                // group-verification switch and the sold-out check for each dish.
                builder.AddComponentParameter(415, "HasOrderNum", new Func<GetDishOrderNumbersArg, decimal>(GetDishOrderNums));
                builder.AddComponentParameter(416, "OnDishClick", EventCallback.Factory.Create<DishClickEventData>(this, orderDishInteractive.DishClickAsync));
                builder.AddComponentParameter(417, "SearchKeyword", keyword);
                builder.AddComponentParameter(418, "UseShowPlan", true);
                builder.AddComponentParameter(419, "OnOpeationClick", EventCallback.Factory.Create<OrderOpeationEventArg>(this, orderDishInteractive.ExecuteOpeation));
                builder.AddComponentParameter(420, "ParentType", ParentContainerType.StandartOrderDish);
                builder.AddComponentParameter(421, "GetOrderDishDatas", new Func<Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>>(GetDishDatas));
                builder.AddComponentParameter(422, "IsEnabledGroupVerity", new Func<bool>(IsEnabledGroupVerity));
                builder.AddComponentParameter(423, "CheckDishSaleout", new Func<DishPriceModel, DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout.SaleoutCheckResult>(CheckDishSaleout));
                builder.AddComponentReferenceCapture(424, component => compDishList = (DishDataListComp)component);
                builder.CloseComponent();
            }
            else
            {
                // The settlement component is bound to orderDishInteractive.Service.
                builder.OpenComponent<SettleComp>(425);
                builder.AddComponentParameter(426, "Settle", orderDishInteractive.Service);
                builder.AddComponentParameter(427, "OnOpeationClick", EventCallback.Factory.Create<OrderOpeationEventArg>(this, orderDishInteractive.ExecuteOpeation));
                // GetPrintSwitchConfig is called on every render, so the print configuration
                // passed in always reflects the current settings.
                builder.AddComponentParameter(428, "PrintConfig", orderDishInteractive.GetPrintSwitchConfig());
                builder.AddComponentReferenceCapture(429, component => settleComp = (SettleComp)component);
                builder.CloseComponent();
            }

            // Three separate dialog hosts are rendered, each with its own sequence number and each
            // bound to the same orderDishInteractive. Because they are separate instances, each
            // keeps its own state across renders.
            builder.OpenComponent<OrderDishDialogComp>(430);
            builder.AddComponentParameter(431, "ParentContainer", orderDishInteractive);
            builder.CloseComponent();
            builder.AddMarkupContent(432, "\r\n            ");
            builder.OpenComponent<OrderDishDialogComp>(433);
            builder.AddComponentParameter(434, "ParentContainer", orderDishInteractive);
            builder.CloseComponent();
            builder.AddMarkupContent(435, "\r\n            ");
            builder.OpenComponent<OrderDishDialogComp>(436);
            builder.AddComponentParameter(437, "ParentContainer", orderDishInteractive);
            builder.CloseComponent();
            // Closes the right panel. The two closes that follow end the main area and then the
            // root section.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
