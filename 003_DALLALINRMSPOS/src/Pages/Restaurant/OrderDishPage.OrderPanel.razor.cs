/*
 * Builds the order panel of the dish-ordering dialog by hand with RenderTreeBuilder. It has a
 * scrolling middle area with promotion info, remarks, the dish list and service fees, and a bottom
 * bar with totals and action buttons. RenderOrderPanel wraps RenderOrderContent and passes on the
 * promotion count, availability flag and discount amount it receives. Which controls appear
 * depends on orderDishInteractive.PageType, CanCheckout, the multi-select mode and the pre-settle
 * status. Order data is read through null-guarded chains on consumptionService.OrderLogic, so a
 * missing order renders empty rows and zero totals. OnMessage reloads dish data when an incoming
 * message concerns the current order.
 */
using System.Net.NetworkInformation;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.Print;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.POS.Components.GeneralPager;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public partial class OrderDishPage : BaseDialog<OrderDishPageResult>, IOrderDishInteractive
{
    /// <summary>
    /// Scope attribute added, with no value, to each element this file opens, so Blazor's isolated
    /// CSS rules match them. It must stay equal to the attribute written inside the literal markup
    /// strings below, or those fragments lose their styling.
    /// </summary>
    private const string CssScope = "b-ae60anrmeu";

    /// <summary>
    /// Messages for other orders are dropped by IsCurrentOrder, so only the order shown in this
    /// dialog triggers a reload.
    /// </summary>
    private async Task OnMessage(MsgEventArgs e)
    {
        if (this.IsCurrentOrder(e))
        {
            // RefreshDishData runs inside Invoke, so the reload and the re-render that follows happen on
            // the renderer's dispatcher even when the message arrives on another thread.
            await this.Invoke(async () => { await this.RefreshDishData(); });
        }
    }

    /// <summary>
    /// Returns a closure over its three arguments, so the values in effect when the fragment was
    /// created are what it renders. The sequence numbers are fixed constants that let the renderer
    /// match frames between renders. Changing or reusing them across different branches makes the
    /// diff rebuild or mismatch elements.
    /// </summary>
    private RenderFragment RenderOrderPanel(int? usedCount, bool hasCanUsedPromoActivity, decimal promoActivityPromoAmount) => builder =>
    {
        // The middle area scrolls and takes the whole RenderOrderContent fragment as its child
        // content, so everything except the bottom bar lives inside this container.
        builder.OpenComponent<GeneralPagerScrollContainerComp>(178);
        builder.AddComponentParameter(179, "ClassName", "order__middle j-mouse-y-scroll j-wheel-y-scroll");
        builder.AddAttribute(180, "ChildContent", RenderOrderContent(usedCount, hasCanUsedPromoActivity, promoActivityPromoAmount));
        builder.CloseComponent();
        // Literal whitespace between siblings, kept so the rendered HTML spacing matches the
        // hand-written markup.
        builder.AddMarkupContent(275, "\r\n");
        builder.OpenElement(276, "div");
        builder.AddAttribute(277, "class", "order__bottom");
        builder.AddAttribute(278, CssScope);
        builder.OpenElement(279, "div");
        builder.AddAttribute(280, "class", "order-pay");
        builder.AddAttribute(281, CssScope);

        // Only page type 1 gets the two print toggles and the up/down pager buttons. Every other
        // page type shows totals and buttons without this filter row.
        if (orderDishInteractive.PageType == 1)
        {
            builder.OpenElement(282, "div");
            builder.AddAttribute(283, "class", "pay-filter");
            builder.AddAttribute(284, CssScope);

            builder.OpenElement(285, "div");
            // The selected class is recomputed on each render from PrintKitchenBill, so the
            // button's look follows the flag that ChangePrintKitchenBill changes.
            builder.AddAttribute(286, "class", "pay-filter__btn " + (orderDishInteractive.PrintKitchenBill ? "selected" : ""));
            builder.AddAttribute(287, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangePrintKitchenBill));
            builder.AddAttribute(288, CssScope);
            builder.AddMarkupContent(289, "<span b-ae60anrmeu>后厨单</span>");
            builder.CloseElement();
            builder.AddMarkupContent(290, "\r\n");

            builder.OpenElement(291, "div");
            // Same pattern as the button above, driven by PrintTableBill and toggled through
            // ChanePrintTableBill.
            builder.AddAttribute(292, "class", "pay-filter__btn " + (orderDishInteractive.PrintTableBill ? "selected" : ""));
            builder.AddAttribute(293, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChanePrintTableBill));
            builder.AddAttribute(294, CssScope);
            builder.AddMarkupContent(295, "<span b-ae60anrmeu>留台单</span>");
            builder.CloseElement();
            builder.AddMarkupContent(296, "\r\n");

            builder.OpenElement(297, "div");
            builder.AddAttribute(298, "class", "pay-filter__flex");
            builder.AddAttribute(299, CssScope);
            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "pagination");
            builder.AddAttribute(302, CssScope);
            builder.OpenComponent<GeneralPagerPrevComp>(303);
            builder.AddComponentParameter(304, "ClassName", "pagination__pre");
            // The pager components get only static label markup as child content. The paging
            // behavior itself belongs to those components.
            builder.AddAttribute(305, "ChildContent", (RenderFragment)(prevBuilder => prevBuilder.AddMarkupContent(306, "上滑")));
            builder.CloseComponent();
            builder.AddMarkupContent(307, "\r\n");
            builder.OpenComponent<GeneralPagerNextComp>(308);
            builder.AddComponentParameter(309, "ClassName", "pagination__next");
            builder.AddAttribute(310, "ChildContent", (RenderFragment)(nextBuilder => nextBuilder.AddMarkupContent(311, "下滑")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(312, "div");
        builder.AddAttribute(313, "class", "pay-total");
        builder.AddAttribute(314, CssScope);

        builder.OpenElement(315, "div");
        builder.AddAttribute(316, "class", "pay-total__left");
        builder.AddAttribute(317, CssScope);
        builder.OpenElement(318, "span");
        builder.AddAttribute(319, "class", "pay-total__dish");
        builder.AddAttribute(320, CssScope);
        builder.AddMarkupContent(321, "共");
        // Two counts are shown: totalDishCount is the number of line items, and totalDishNum is
        // the total quantity, formatted with the general "g0" format.
        builder.AddContent(322, totalDishCount);
        builder.AddMarkupContent(323, " 项");
        builder.CloseElement();
        builder.OpenElement(324, "span");
        builder.AddAttribute(325, CssScope);
        builder.AddContent(326, totalDishNum.ToString("g0"));
        builder.AddMarkupContent(327, "份");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(328, "\r\n");

        builder.OpenElement(329, "div");
        builder.AddAttribute(330, "class", "pay-total__right");
        builder.AddAttribute(331, CssScope);
        builder.OpenElement(332, "span");
        builder.AddAttribute(333, "class", "pay-total__original");
        builder.AddAttribute(334, CssScope);
        builder.AddMarkupContent(335, "￥");
        // Falls back to 0 when consumptionService, OrderLogic or Consumption is null, so the panel
        // renders before an order is loaded. The original amount and the actual amount come from
        // the same Consumption object.
        builder.AddContent(336, consumptionService?.OrderLogic?.Consumption?.TotalOriginAmount ?? 0m);
        builder.CloseElement();
        builder.AddMarkupContent(337, "\r\n");
        builder.OpenElement(338, "span");
        builder.AddAttribute(339, "class", "pay-total__amount");
        builder.AddAttribute(340, CssScope);
        builder.AddMarkupContent(341, "￥");
        builder.AddContent(342, consumptionService?.OrderLogic?.Consumption?.TotalActualAmount ?? 0m);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // The button row also depends on PageType. Type 1 shows either checkout actions or save
        // actions, and any other type shows the add-dish and pre-settle actions.
        if (orderDishInteractive.PageType == 1)
        {
            builder.OpenElement(343, "div");
            builder.AddAttribute(344, "class", "pay-btns");
            builder.AddAttribute(345, CssScope);
            // When CanCheckout is true, the buttons go back to the table list or open checkout.
            // Otherwise they save the order, with or without settling, through SaveOrderAndSettle
            // and SaveOrder.
            if (CanCheckout())
            {
                builder.OpenElement(346, "button");
                builder.AddAttribute(347, "class", "m-btn m-btn--primary-outlined pay-btns__item");
                builder.AddAttribute(348, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
                builder.AddAttribute(349, CssScope);
                builder.AddMarkupContent(350, "\r\n返回桌台\r\n");
                builder.CloseElement();
                builder.AddMarkupContent(351, "\r\n");
                builder.OpenElement(352, "button");
                builder.AddAttribute(353, "class", "m-btn m-btn--primary-gradient pay-btns__item");
                // The handler belongs to orderDishInteractive rather than this class, so checkout
                // is driven by that object.
                builder.AddAttribute(354, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.GotoCheckOut));
                builder.AddAttribute(355, CssScope);
                builder.AddMarkupContent(356, "\r\n结账\r\n");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(357, "div");
                builder.AddAttribute(358, "class", "m-btn m-btn--primary-outlined pay-btns__item");
                builder.AddAttribute(359, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveOrderAndSettle));
                builder.AddAttribute(360, CssScope);
                builder.AddMarkupContent(361, "\r\n下单并结账\r\n");
                builder.CloseElement();
                builder.AddMarkupContent(362, "\r\n");
                builder.OpenElement(363, "div");
                builder.AddAttribute(364, "class", "m-btn m-btn--primary-gradient pay-btns__item");
                builder.AddAttribute(365, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveOrder));
                builder.AddAttribute(366, CssScope);
                builder.AddMarkupContent(367, "\r\n下单\r\n");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(368, "div");
            builder.AddAttribute(369, "class", "pay-btns");
            builder.AddAttribute(370, CssScope);
            builder.OpenElement(371, "button");
            builder.AddAttribute(372, "class", "m-btn m-btn--primary-outlined pay-btns__item");
            builder.AddAttribute(373, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, orderDishInteractive.GotoOrderDish));
            builder.AddAttribute(374, CssScope);
            builder.AddMarkupContent(375, "\r\n加菜\r\n");
            builder.CloseElement();
            builder.AddMarkupContent(376, "\r\n");
            builder.OpenElement(377, "button");
            builder.AddAttribute(378, "class", "m-btn m-btn--primary-gradient pay-btns__item");
            builder.AddAttribute(379, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OrderPreSettle));
            builder.AddAttribute(380, CssScope);
            // A null anywhere in the chain compares unequal to PreSettled, so an unloaded order is
            // treated as not pre-settled.
            var isPreSettled = consumptionService?.OrderLogic?.Consumption?.ConsumptionStatus
                == DALLALIN.RMS.BusinessLogicCommon.Enums.DiningOrderStatus.PreSettled;
            // Both labels invoke the same OrderPreSettle handler. Only the text changes, so
            // OrderPreSettle must decide between settling and undoing from the current status.
            if (isPreSettled)
            {
                builder.AddMarkupContent(381, "撤销预结\r\n");
            }
            else
            {
                builder.AddMarkupContent(382, "预结\r\n");
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Renders the scrolling body in a fixed order: a sticky header (select-all and promotions),
    /// the promotion summary, whole-order remarks, table remark, dish list and service fees.
    /// </summary>
    private RenderFragment RenderOrderContent(int? usedCount, bool hasCanUsedPromoActivity, decimal promoActivityPromoAmount) => builder =>
    {
        builder.OpenElement(181, "div");
        builder.AddAttribute(182, "class", "order__sticky");
        builder.AddAttribute(183, CssScope);

        // In multi-select mode, a select-all checkbox heads the list.
        if (orderDishInteractive.IsMultipleSelectItem)
        {
            builder.OpenElement(184, "div");
            builder.AddAttribute(185, "class", "order__allcheckbox");
            builder.AddAttribute(186, CssScope);
            builder.OpenComponent<Checkbox<bool>>(187);
            // Value comes from IsAllMultipleItemSelected on each render, and a change calls
            // SelectOrUnSelectAll with the new bool. The checkbox reflects the item selection
            // state and does not keep its own copy.
            builder.AddComponentParameter(188, "OnValueChanged", new Func<bool, Task>(SelectOrUnSelectAll));
            builder.AddComponentParameter(189, "Value", IsAllMultipleItemSelected());
            builder.AddAttribute(190, "ChildContent", (RenderFragment)(checkBuilder =>
            {
                checkBuilder.OpenElement(191, "div");
                checkBuilder.AddAttribute(192, CssScope);
                checkBuilder.AddMarkupContent(193, "全选(已选");
                checkBuilder.AddContent(194, MultipleItemSelectedCount());
                checkBuilder.AddContent(195, ")");
                checkBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // usedCount is nullable, and a null compares as not greater than 0. With usedCount null
        // and hasCanUsedPromoActivity true, only the "available promotions" prompt appears. With
        // usedCount 2, the count and promoActivityPromoAmount are shown with an edit link,
        // whatever the flag says.
        if (usedCount > 0 || hasCanUsedPromoActivity)
        {
            builder.OpenElement(196, "div");
            builder.AddAttribute(197, "class", "order__discount");
            builder.AddAttribute(198, CssScope);
            if (usedCount > 0)
            {
                builder.OpenElement(199, "div");
                builder.AddAttribute(200, "class", "order__discount-text");
                builder.AddAttribute(201, CssScope);
                builder.AddMarkupContent(202, "\r\n已参与");
                builder.OpenElement(203, "span");
                builder.AddAttribute(204, "class", "order__discount--highlight");
                builder.AddAttribute(205, CssScope);
                builder.AddContent(206, usedCount);
                builder.CloseElement();
                builder.AddMarkupContent(207, "项促销活动，共优惠");
                builder.OpenElement(208, "span");
                builder.AddAttribute(209, "class", "order__discount--highlight");
                builder.AddAttribute(210, CssScope);
                builder.AddMarkupContent(211, "¥");
                builder.AddContent(212, promoActivityPromoAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(213, "\r\n");
                builder.OpenElement(214, "div");
                builder.AddAttribute(215, "class", "order__discount-edit");
                // Both the edit link here and the select link in the else branch open the same
                // SelectPromoActivity handler.
                builder.AddAttribute(216, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectPromoActivity));
                builder.AddAttribute(217, CssScope);
                builder.AddMarkupContent(218, "修改<i class=\"iconfont icon-deposit-link\" b-ae60anrmeu></i>");
                builder.CloseElement();
            }
            else if (hasCanUsedPromoActivity)
            {
                builder.AddMarkupContent(219, "<div class=\"order__discount-text\" b-ae60anrmeu>\r\n有可参与的促销优惠活动\r\n</div>\r\n");
                builder.OpenElement(220, "div");
                builder.AddAttribute(221, "class", "order__discount-edit");
                builder.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectPromoActivity));
                builder.AddAttribute(223, CssScope);
                builder.AddMarkupContent(224, "选择促销<i class=\"iconfont icon-deposit-link\" b-ae60anrmeu></i>");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(225, "\r\n");

        builder.OpenComponent<OrderPromoSummaryComp>(226);
        builder.AddComponentParameter(227, "OrderLogic", consumptionService?.OrderLogic);
        builder.CloseComponent();

        // A null anywhere in the chain becomes an empty list, so the emptiness check below always
        // gets a list.
        var remarks = consumptionService?.OrderLogic?.MainOrder?.Order?.RemakList ?? new List<string>();
        if (!remarks.IsNullOrEmpty())
        {
            // Remarks are joined with commas, so ["a","b"] displays as "a,b". The same string
            // fills the popover and the inline text.
            var remark = string.Join(",", remarks);
            builder.OpenElement(228, "div");
            builder.AddAttribute(229, "class", "order__remark");
            builder.AddAttribute(230, CssScope);
            builder.AddMarkupContent(231, "<div class=\"order__remark-label\" b-ae60anrmeu>\r\n整单备注：\r\n</div>\r\n");
            builder.OpenElement(232, "div");
            builder.AddAttribute(233, "class", "order__remark-value");
            builder.AddAttribute(234, CssScope);
            builder.OpenComponent<Popover>(235);
            builder.AddComponentParameter(236, "Placement", Placement.Top);
            builder.AddComponentParameter(237, "Title", "备注");
            builder.AddComponentParameter(238, "CustomClass", "m-bs-popover m-bs-popover--custom");
            // RemarkPopoverTrigger is the clickable content of the popover, and Template is the
            // body it opens. The joined remark also appears as plain text after the popover.
            builder.AddAttribute(239, "ChildContent", RemarkPopoverTrigger);
            builder.AddAttribute(241, "Template", (RenderFragment)(popoverBuilder =>
            {
                popoverBuilder.OpenElement(242, "span");
                popoverBuilder.AddAttribute(243, "class", "popover-text");
                popoverBuilder.AddAttribute(244, CssScope);
                popoverBuilder.AddContent(245, remark);
                popoverBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(246, "\r\n");
            builder.AddContent(247, remark);
            builder.CloseElement();
            builder.CloseElement();
        }

        if (consumptionService != null)
        {
            // Like the lines above, this chain is null-guarded: a missing OrderLogic, SelectedOrder
            // or Order leaves the remark null, which hides the row.
            var tableRemark = consumptionService.OrderLogic?.SelectedOrder?.Order?.TableRemark;
            // The whole-order remarks come from MainOrder, but the table remark is read from
            // SelectedOrder, so the two rows can describe different orders.
            if (!tableRemark.IsNullOrWhiteSpace())
            {
                builder.OpenElement(248, "div");
                builder.AddAttribute(249, "class", "order__remark");
                builder.AddAttribute(250, CssScope);
                builder.AddMarkupContent(251, "<div class=\"order__remark-label\" b-ae60anrmeu>\r\n开台备注：\r\n</div>\r\n");
                builder.OpenElement(252, "div");
                builder.AddAttribute(253, "class", "order__remark-value");
                builder.AddAttribute(254, CssScope);
                builder.AddContent(255, tableRemark);
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // The dish list gets the order logic and a set of callbacks, most of which go to
        // orderDishInteractive. Item selection goes to OnOrderDishItemSelected, and kitchen-print
        // error text comes from GetKitPrintErrMsg by a long key.
        builder.OpenComponent<OrderDishListComp>(256);
        builder.AddComponentParameter(257, "ClassName", "");
        builder.AddComponentParameter(258, "CommissStaffs", commissStaffs);
        builder.AddComponentParameter(259, "OnItemSelected", new Func<ShowOrderItemVModel, Task>(OnOrderDishItemSelected));
        builder.AddComponentParameter(260, "HasMustRequestEvent", new Func<ShowOrderItemVModel, bool>(orderDishInteractive.HasMustRequest));
        builder.AddComponentParameter(261, "OrderLogic", consumptionService?.OrderLogic);
        builder.AddComponentParameter(262, "OnMsutRequestSelectEvent", new Func<ShowOrderItemVModel, Task>(orderDishInteractive.OnMustRequestSelect));
        builder.AddComponentParameter(263, "OnOpeationClick", EventCallback.Factory.Create<OrderOpeationEventArg>(this, orderDishInteractive.ExecuteOpeation));
        builder.AddComponentParameter(264, "GetKitPrintErrMsg", new Func<long, string>(GetKitPrintErrMsg));
        builder.AddComponentParameter(265, "ShowSummaryItem", true);
        // compOrderDishList is set only after the list component has rendered, so it is null
        // before the first render completes.
        builder.AddComponentReferenceCapture(266, value => compOrderDishList = (OrderDishListComp)value);
        builder.CloseComponent();
        builder.AddMarkupContent(267, "\r\n");

        builder.OpenElement(268, "div");
        builder.AddAttribute(269, "class", "service-list");
        builder.AddAttribute(270, CssScope);
        // The lifted comparison is false when OrderFees or any earlier link is null, which also
        // guards the unconditional dereference in the loop.
        if (consumptionService?.OrderLogic?.OrderFees?.Count > 0)
        {
            // Every fee reuses sequence numbers 271 to 274 and sets no key, so fee components are
            // matched to fees by position between renders.
            foreach (OrderFeeData fee in consumptionService.OrderLogic.OrderFees)
            {
                builder.OpenComponent<OrderServiceFeeComp>(271);
                builder.AddComponentParameter(272, "AmountLogic", consumptionService?.OrderLogic);
                builder.AddComponentParameter(273, "ServiceFee", fee);
                // Selecting a fee goes to orderDishInteractive.OnOrderFeeSelect with the fee's
                // OrderFeeData.
                builder.AddComponentParameter(274, "OnOrderFeeSelectEvent", new Func<OrderFeeData, Task>(orderDishInteractive.OnOrderFeeSelect));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
    };
}
