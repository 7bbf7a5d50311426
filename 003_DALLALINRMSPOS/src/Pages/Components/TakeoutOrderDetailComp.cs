/*
 * Builds the detail panel for one third-party takeout order as a hand-written Blazor render tree.
 * It renders a header with platform, day sequence and status, then sections for order info,
 * dishes, delivery and payment, and finally either refund or cancellation info depending on
 * status. Most values come from the SelectedOrder parameter, but the dish count and dish total
 * come from the ConsumptionLogic parameter. Each helper wraps its output in a region, so its
 * sequence numbers start at zero on their own, and every element carries the scope attribute,
 * either through OpenScopedElement or interpolated into raw markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.ThirdTakeout;
using DALLALIN.RMS.POS.Components.Cores;
using System.Linq;

namespace DALLALIN.RMS.POS.Pages.Components;
/// <summary>
/// 我的订单详情
/// </summary>
public class TakeoutOrderDetailComp : BaseComponent
{
    /// <summary>
    /// Added as a valueless attribute to every element, including those written as raw markup
    /// strings, so all output of this component carries the same scope marker for styling.
    /// </summary>
    private const string ScopeId = "b-xx0mijf6x9";

    /// <summary>
    /// 选中的三方外卖订单
    /// </summary>
    [Parameter]
    public ThirdTakeoutOrderVModel SelectedOrder { get; set; } = default!;

    /// <summary>
    /// Returns a new empty list when no ConsumptionLogic was supplied, so the dish count sums to
    /// zero and the item list component receives an empty list instead of null.
    /// </summary>
    private List<OrderItemData> OrderItemList
    {
        get
        {
            if (ConsumptionLogic is null) return [];
            return ConsumptionLogic.OrderItems;
        }
    }

    /// <summary>
    /// Returns a new default ConsumptionData when ConsumptionLogic is missing, so reading
    /// ItemOriginSaleAmount for the dish total does not dereference null.
    /// </summary>
    private ConsumptionData ConsumptionData
    {
        get
        {
            if (ConsumptionLogic is null) return new();
            return ConsumptionLogic.Consumption;
        }
    }

    [Parameter]
    public ConsumptionLogic ConsumptionLogic { get; set; } = default!;

    public int tabtype = 1;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "detail-content");
        builder.AddAttribute(2, "data-flag", "TakeoutOrderDetailComp");
        builder.AddAttribute(3, ScopeId);
        RenderHeader(builder, 4);
        // OpenScopedElement uses sequence, sequence+1 and sequence+2, so this body div takes 5–7
        // and the sections continue from 8.
        OpenScopedElement(builder, 5, "div", "detail-content__body");
        RenderSection(builder, 8, "订单信息", RenderOrderInfo);
        RenderDishes(builder, 9);
        RenderSection(builder, 10, "配送信息", RenderDeliveryInfo);
        RenderSection(builder, 11, "支付信息", RenderPaymentInfo);
        // Refund takes precedence over cancellation: when RefundStatus has a numeric value of 2 or
        // more, the refund block shows even for a Cancelled order. The cancel block appears only
        // when the refund value is below 2, so at most one of the two is rendered.
        if ((int)SelectedOrder.RefundStatus >= 2)
        {
            RenderSection(builder, 12, "退款信息", RenderRefundInfo);
        }
        else if (SelectedOrder.OrderStatus == ThirdTakeoutOrderStatus.Cancelled)
        {
            RenderSection(builder, 13, "取消信息", RenderCancelInfo);
        }
        // Closes the body div first and then the outer detail-content div, matching the two opens
        // above.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 头部：平台、流水号、订单状态
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder, int sequence)
    {
        // Every OpenScopedElement below is matched by one CloseElement before CloseRegion, and the
        // five nested divs close in reverse order.
        builder.OpenRegion(sequence);
        OpenScopedElement(builder, 0, "div", "detail-content__header");
        OpenScopedElement(builder, 3, "div", "header-info");
        OpenScopedElement(builder, 6, "div", "header-info__left");
        // The modifier class is built from the enum member name; for example, a platform member
        // named X yields the suffix "--X". Renaming enum members therefore changes the class that
        // gets emitted.
        OpenScopedElement(builder, 9, "div", "third-platform-type b-order-third-take-out-platform-color b-order-third-take-out-platform-color--" + SelectedOrder.ThirdPlatformType.ToString());
        OpenScopedElement(builder, 12, "span", null);
        builder.AddContent(15, SelectedOrder.PlatformName);
        builder.CloseElement();
        builder.CloseElement();
        OpenScopedElement(builder, 16, "div", "third-day-seq");
        // Raw markup bypasses OpenScopedElement, so the scope attribute is interpolated by hand
        // here. The trailing space separates the label from the "#" number that follows.
        builder.AddMarkupContent(19, $"<span {ScopeId}>流水号</span> ");
        OpenScopedElement(builder, 20, "span", null);
        builder.AddContent(23, "#");
        builder.AddContent(24, SelectedOrder.ThirdDaySeq);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        OpenScopedElement(builder, 25, "div", "header-info__control");
        // The status tag colour class is derived from the OrderStatus enum name in the same way as
        // the platform class.
        OpenScopedElement(builder, 28, "span", "statu-tag b-order-third-take-out-tag-color b-order-third-take-out-tag-color--" + SelectedOrder.OrderStatus.ToString());
        builder.AddContent(31, SelectedOrder.OrderStatusDisplay);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// 订单信息
    /// </summary>
    private void RenderOrderInfo(RenderTreeBuilder builder)
    {
        // Each RenderInfoItem call opens its own region, so the values 0–7 only need to be
        // distinct within this fragment. SelectedOrder.OrderInfo.Order must be non-null for the
        // remark line.
        RenderInfoItem(builder, 0, "订单号:", SelectedOrder.ConsumptionSerialNumber);
        RenderInfoItem(builder, 1, "下单时间:", SelectedOrder.OrderTime.ToString("yyyy-MM-dd HH:mm"));
        RenderInfoItem(builder, 2, "订单类型:", SelectedOrder.DeliveryTypeDisplay);
        RenderInfoItem(builder, 3, "订单状态:", SelectedOrder.OrderStatusDisplay);
        RenderInfoItem(builder, 4, "第三方订单号:", SelectedOrder.ThirdOrderSerial);
        RenderInfoItem(builder, 5, "流水号:", SelectedOrder.ThirdDaySeq);
        RenderInfoItem(builder, 6, "三方取餐号:", SelectedOrder.ThirdDaySeq);
        RenderInfoItem(builder, 7, "整单备注:", SelectedOrder.OrderInfo.Order.OrderRemark);
    }

    /// <summary>
    /// 菜品信息
    /// </summary>
    private void RenderDishes(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        OpenScopedElement(builder, 0, "div", "detail-section");
        OpenScopedElement(builder, 3, "section", "panel");
        builder.AddMarkupContent(6, $"<div class=\"panel__header\" {ScopeId}><h3 class=\"panel__title\" {ScopeId}>菜品信息</h3></div>");
        OpenScopedElement(builder, 7, "div", "panel__body");
        OpenScopedElement(builder, 10, "div", "dish-card");
        OpenScopedElement(builder, 13, "div", "dish-card__header");
        OpenScopedElement(builder, 16, "div", "dish-card__dish-count");
        builder.AddContent(19, "菜品总数：");
        // Only items of type Dish are counted. For example, dish items with ItemNum 1 and 3 plus a
        // non-dish item give 4, which is then formatted by ToFixDishNum.
        builder.AddContent(20, CommonUtil.ToFixDishNum(OrderItemList.Where(t => t.ItemType == OrderDishItemType.Dish).Sum(x => x.ItemNum)));
        builder.CloseElement();
        OpenScopedElement(builder, 21, "div", "dish-card__total-amount");
        builder.AddContent(24, "合计:￥");
        // The total comes from the consumption data rather than from SelectedOrder and is fixed to
        // two decimals.
        builder.AddContent(25, DecimalExtend.ToFixed(ConsumptionData.ItemOriginSaleAmount, 2));
        builder.CloseElement();
        builder.CloseElement();
        OpenScopedElement(builder, 26, "div", "dish-card__body");
        // The child component receives the same list that fed the count, so the count and the rows
        // agree.
        builder.OpenComponent<ShopOrderItemListComp>(29);
        builder.AddComponentParameter(30, "OrderItemList", OrderItemList);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// 配送信息
    /// </summary>
    private void RenderDeliveryInfo(RenderTreeBuilder builder)
    {
        RenderInfoItem(builder, 0, "收货人:", SelectedOrder.OrderInfo.Order.ReceiverName);
        RenderInfoItem(builder, 1, "收获地址:", SelectedOrder.OrderInfo.Order.DeliveryAddress);
        RenderInfoItem(builder, 2, "收货人电话:", SelectedOrder.OrderInfo.Order.ReceiverPhone);
        // Always shows fixed text rather than any order data.
        RenderInfoItem(builder, 3, "收货人隐私号:", "暂无隐私号");
        RenderInfoItem(builder, 4, "送货时间:", SelectedOrder.DeliveryDisplay);
        RenderInfoItem(builder, 5, "配送方式:", SelectedOrder.DeliveryTypeDisplay);
    }

    /// <summary>
    /// 支付信息
    /// </summary>
    private void RenderPaymentInfo(RenderTreeBuilder builder)
    {
        var order = SelectedOrder.OrderInfo.Order;
        RenderInfoItem(builder, 0, "订单金额:", order.TotalOriginAmount, "info-item__value  info-item__value--highlight", prefix: "合计 ¥");
        RenderInfoItem(builder, 1, "菜品原价:", order.DishAmount, prefix: "¥");
        // Adds one row per order fee, labelled with the fee name plus a colon, each with a "¥"
        // prefix.
        foreach (var fee in SelectedOrder.OrderInfo.OrderFees)
        {
            RenderInfoItem(builder, 2, fee.FeeName + ":", fee.FeeAmount, prefix: "¥");
        }
        // The discount row appears only when promotions exist and shows their sum; for example,
        // promos of 3 and 5 show "¥8".
        if (SelectedOrder.OrderInfo.OrderPromos.Count > 0)
        {
            RenderInfoItem(builder, 3, "优惠金额:", SelectedOrder.OrderInfo.OrderPromos.Sum(x => x.PromoAmount), "info-item__value info-item__value--highlight", prefix: "¥");
        }
        // Positional arguments here fill valueClass, itemClass and prefix in that order, adding
        // the colour-mark class and the "total" row class.
        RenderInfoItem(builder, 4, "应收金额:", order.TotalActualAmount, "info-item__value info-item__value--highlight info-item__value--color-mark", "info-item total", "¥");

        // Cancelled, Refunded and Refunding orders are treated as closed, so they show refund
        // amounts instead of the received amount and payment details.
        bool isClosed = SelectedOrder.OrderStatus == ThirdTakeoutOrderStatus.Cancelled
            || SelectedOrder.OrderStatus == ThirdTakeoutOrderStatus.Refunded
            || SelectedOrder.OrderStatus == ThirdTakeoutOrderStatus.Refunding;
        if (isClosed)
        {
            // Refund rows appear only for accepted orders, and both rows show TotalActualAmount. A
            // closed order that was not accepted shows neither refund rows nor payment details.
            if (SelectedOrder.AcceptStatus == ThirdTakeoutAcceptStatus.Accepted)
            {
                RenderInfoItem(builder, 5, "应退金额:", order.TotalActualAmount, itemClass: "info-item total", prefix: "¥");
                RenderInfoItem(builder, 6, "实退金额:", order.TotalActualAmount, itemClass: "info-item total", prefix: "¥");
            }
        }
        else
        {
            // Open orders show the received amount followed by the payment breakdown.
            RenderInfoItem(builder, 7, "实收金额:", order.TotalActualAmount, itemClass: "info-item total", prefix: "¥");
            RenderPaymentDetails(builder, 8);
        }
    }

    /// <summary>
    /// 支付明细
    /// </summary>
    private void RenderPaymentDetails(RenderTreeBuilder builder, int sequence)
    {
        // Every element opened below is closed before CloseRegion, so the section nests cleanly
        // inside the payment info list.
        builder.OpenRegion(sequence);
        OpenScopedElement(builder, 0, "div", "payment-details");
        builder.AddMarkupContent(3, $"<div class=\"payment-details__title\" {ScopeId}>支付明细</div>");
        OpenScopedElement(builder, 4, "div", "payment-details__content");
        OpenScopedElement(builder, 7, "div", "payment-details-item");
        builder.AddMarkupContent(10, $"<div class=\"payment-details-item__col\" {ScopeId}><div class=\"payment-details-item__name\" {ScopeId}>第三方支付</div></div>");
        OpenScopedElement(builder, 11, "div", "payment-details-item__col");
        OpenScopedElement(builder, 14, "div", "payment-details-item__time");
        // The payment success time is formatted by DateTimeExtend.ToDateString. Payment must be
        // non-null.
        builder.AddContent(17, DateTimeExtend.ToDateString(SelectedOrder.OrderInfo.Payment.SuccessTime));
        builder.CloseElement();
        builder.CloseElement();
        OpenScopedElement(builder, 18, "div", "payment-details-item__col");
        OpenScopedElement(builder, 21, "div", "payment-details-item__amount");
        builder.AddMarkupContent(24, $"<span {ScopeId}>已支付</span> ");
        OpenScopedElement(builder, 25, "span", null);
        builder.AddContent(28, "¥");
        // PaidAmount is rendered through its default string form, unlike the dish total, which is
        // fixed to two decimals.
        builder.AddContent(29, SelectedOrder.OrderInfo.Payment.PaidAmount);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// 退款信息
    /// </summary>
    private void RenderRefundInfo(RenderTreeBuilder builder)
    {
        // RefundInfo must be non-null whenever this section is chosen, that is, when the refund
        // status value is 2 or more.
        RenderInfoItem(builder, 0, "退款原因:", SelectedOrder.OrderInfo.RefundInfo.Reason);
        RenderInfoItem(builder, 1, "发起时间:", DateTimeExtend.ToDateHHmmssString(SelectedOrder.OrderInfo.RefundInfo.OperateTime));
        // The status text is the enum's description from EnumExtend.GetDescription, not its member
        // name.
        RenderInfoItem(builder, 2, "处理状态:", EnumExtend.GetDescription(SelectedOrder.RefundStatus));
    }

    /// <summary>
    /// 取消信息
    /// </summary>
    private void RenderCancelInfo(RenderTreeBuilder builder)
    {
        // CancelInfo must be non-null for Cancelled orders without a refund status of 2 or more.
        RenderInfoItem(builder, 0, "取消原因:", SelectedOrder.OrderInfo.CancelInfo.Reason);
        RenderInfoItem(builder, 1, "发起时间:", DateTimeExtend.ToDateHHmmssString(SelectedOrder.OrderInfo.CancelInfo.OperateTime));
    }

    /// <summary>
    /// The Render*Info method groups convert to RenderFragment delegates. AddContent invokes the
    /// fragment inside the info-list div within its own region, so the fragment's numbering is
    /// independent of this method. The title is placed into raw markup as is.
    /// </summary>
    private static void RenderSection(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        OpenScopedElement(builder, 0, "div", "detail-section");
        builder.AddMarkupContent(3, $"<div class=\"detail-section__title\" {ScopeId}><div class=\"detail-section__title-text\" {ScopeId}>{title}</div></div>");
        OpenScopedElement(builder, 4, "div", "detail-section__content");
        OpenScopedElement(builder, 7, "div", "info-list");
        builder.AddContent(10, content);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Uses sequence slots 0, 3, 6, 7, 10, 13 and 14 inside its own region. The prefix is emitted
    /// only when given, and the value goes through AddContent(object), which renders a null value
    /// as empty text.
    /// </summary>
    private static void RenderInfoItem(RenderTreeBuilder builder, int sequence, string label, object? value,
        string valueClass = "info-item__value", string itemClass = "info-item", string? prefix = null)
    {
        builder.OpenRegion(sequence);
        OpenScopedElement(builder, 0, "div", itemClass);
        OpenScopedElement(builder, 3, "span", "info-item__label");
        builder.AddContent(6, label);
        builder.CloseElement();
        OpenScopedElement(builder, 7, "div", "info-item__control");
        OpenScopedElement(builder, 10, "span", valueClass);
        if (prefix is not null)
        {
            builder.AddContent(13, prefix);
        }
        builder.AddContent(14, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Reserves three consecutive sequence numbers: the element, the optional class and the scope
    /// attribute. The class is skipped when null, but the scope attribute is always added. Callers
    /// advance by three and must close the element themselves.
    /// </summary>
    private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string? cssClass)
    {
        builder.OpenElement(sequence, elementName);
        if (cssClass is not null)
        {
            builder.AddAttribute(sequence + 1, "class", cssClass);
        }
        builder.AddAttribute(sequence + 2, ScopeId);
    }
}
