/*
 * Renders one takeout order as a clickable list row for a Blazor page, building the render tree by
 * hand instead of from markup. BuildRenderTree lays out the number and customer block, the amount,
 * time and optional address, the delivery and status tags, the delivery text and the platform tag.
 * It delegates repeated shapes to three static helpers, each of which claims a fixed block of
 * sequence numbers. Every element, including raw markup spans, carries the scope attribute so that
 * the component's isolated CSS selectors match.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Models.ViewModels.ThirdTakeout;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Components;

/// <summary>
/// 外卖订单列表项组件
/// </summary>
public class TakeoutOrderListItemComp : BaseComponent
{
    /// <summary>
    /// 样式隔离属性
    /// </summary>
    private const string ScopeAttribute = "b-v2upamydly";

    /// <summary>
    /// 外卖订单
    /// </summary>
    [Parameter]
    public ThirdTakeoutOrderVModel TakeoutOrder { get; set; } = null!;

    /// <summary>
    /// 外卖订单点击事件
    /// </summary>
    [Parameter]
    public EventCallback<ThirdTakeoutOrderVModel> OnTakeoutOrderClick { get; set; }

    /// <summary>
    /// 是否选中
    /// </summary>
    [Parameter]
    public bool IsSelected { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "order-item-container");
        builder.AddAttribute(2, "data-flag", "TakeoutOrderListItemComp");
        builder.AddAttribute(3, ScopeAttribute);

        // The selected flag only adds a modifier class; when not selected the class keeps a
        // trailing space, which browsers ignore.
        OpenScopedElement(builder, 10, "div", "order-item " + (IsSelected ? "selected" : ""));
        // Sequence 13 follows the 10–12 block used by the element above, and the callback is
        // created with this component as receiver, so a click passes the whole order to the
        // parent.
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTakeoutOrderClick.InvokeAsync(TakeoutOrder)));

        // 左侧：序号、顾客信息
        OpenScopedElement(builder, 20, "div", "order-item__left");
        // Block starting points are spaced wider than each helper's range, e.g. RenderText at 33
        // uses 33–36 and the next call starts at 37, so no two source positions share a sequence
        // number during diffing.
        OpenScopedElement(builder, 23, "div", "order-item__number");
        builder.AddContent(26, "#");
        builder.AddContent(27, TakeoutOrder.ThirdDaySeq);
        builder.CloseElement();
        OpenScopedElement(builder, 30, "div", "order-item__left-row");
        RenderText(builder, 33, "div", "order-item__customer-name", TakeoutOrder.ReceiverName);
        RenderText(builder, 37, "div", "order-item__customer-phone", TakeoutOrder.EncodeReceiverPhone);
        builder.CloseElement();
        builder.CloseElement();

        // 右侧：订单信息
        OpenScopedElement(builder, 40, "div", "order-item__right");
        OpenScopedElement(builder, 43, "div", "order-item__right-control");
        OpenScopedElement(builder, 46, "div", "order-item__info");
        // Each RenderField claims eight numbers, so 50–57 and 60–67 stay apart.
        RenderField(builder, 50, "在线支付", TakeoutOrder.TotalAmount, "order-item__field-value b-cn-money");
        RenderField(builder, 60, "下单时间", TakeoutOrder.OrderTime, "order-item__field-value");
        builder.CloseElement();
        // The address row exists only when DeliveryType equals 1, and its numbers 70–80 are
        // reserved even when it is skipped.
        if (TakeoutOrder.DeliveryType == 1)
        {
            OpenScopedElement(builder, 70, "div", "order-item__info");
            RenderField(builder, 73, "收货地址", TakeoutOrder.DeliveryAddress, "order-item__field-value");
            builder.CloseElement();
        }
        builder.CloseElement();

        // 标签与配送信息
        OpenScopedElement(builder, 85, "div", "order-item__right-other");
        OpenScopedElement(builder, 88, "div", "order-item__tags ");
        // The modifier suffix is the raw DeliveryType number, e.g. a type of 2 yields the class
        // ending in "--2".
        OpenScopedElement(builder, 91, "span", "order-item__tag order-item__delivery-type-tag order-item__delivery-type-tag--" + TakeoutOrder.DeliveryType.ToString());
        OpenScopedElement(builder, 94, "i", "iconfont " + (TakeoutOrder.DeliveryType == 1 ? "icon-waisong" : "icon-ziti"));
        builder.CloseElement();
        builder.AddMarkupContent(97, " ");
        RenderText(builder, 98, "span", null, TakeoutOrder.DeliveryTypeDisplay);
        builder.CloseElement();
        // Status colour comes from a shared class whose suffix is the OrderStatus number.
        RenderText(builder, 102, "span", "order-item__tag order-item__statu-tag b-order-third-take-out-tag-color b-order-third-take-out-tag-color--" + TakeoutOrder.OrderStatus.ToString(), TakeoutOrder.OrderStatusDisplay);
        builder.CloseElement();

        OpenScopedElement(builder, 106, "div", "order-item__delivery-info");
        OpenScopedElement(builder, 109, "div", "order-item__delivery-info-text");
        if (TakeoutOrder.IsBooking != 0)
        {
            // Raw markup bypasses OpenScopedElement, so the scope attribute is written into the
            // string by hand to keep the scoped styles applying.
            builder.AddMarkupContent(112, $"<span {ScopeAttribute}>预约</span> ");
        }
        RenderText(builder, 113, "span", null, TakeoutOrder.DeliveryDisplay);
        builder.CloseElement();
        builder.CloseElement();

        // These three closes end the right-other block, the right column and the clickable order
        // row, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 订单来源平台
        OpenScopedElement(builder, 120, "div", "order-source-tags");
        OpenScopedElement(builder, 123, "div", "order-source-tags__tag b-order-third-take-out-platform-color b-order-third-take-out-platform-color--" + TakeoutOrder.ThirdPlatformType.ToString());
        RenderText(builder, 126, "span", null, TakeoutOrder.PlatformName);
        builder.CloseElement();
        builder.CloseElement();

        // Closes the outer container opened at sequence 0.
        builder.CloseElement();
    }

    /// <summary>
    /// 打开带样式隔离属性的元素（占用 sequence 至 sequence + 2）
    /// </summary>
    private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string? cssClass)
    {
        builder.OpenElement(sequence, elementName);
        // A null class omits the attribute, but sequence + 1 stays reserved so the caller's
        // numbering does not shift.
        if (cssClass != null)
        {
            builder.AddAttribute(sequence + 1, "class", cssClass);
        }
        builder.AddAttribute(sequence + 2, ScopeAttribute);
    }

    /// <summary>
    /// 输出仅含文本的元素（占用 sequence 至 sequence + 3）
    /// </summary>
    private static void RenderText(RenderTreeBuilder builder, int sequence, string elementName, string? cssClass, string? text)
    {
        OpenScopedElement(builder, sequence, elementName, cssClass);
        builder.AddContent(sequence + 3, text);
        builder.CloseElement();
    }

    /// <summary>
    /// 输出带标签的字段（占用 sequence 至 sequence + 7）
    /// </summary>
    private static void RenderField(RenderTreeBuilder builder, int sequence, string label, object? value, string valueClass)
    {
        OpenScopedElement(builder, sequence, "div", "order-item__field ");
        // The label is inserted into raw markup without encoding, so callers pass fixed literal
        // labels.
        builder.AddMarkupContent(sequence + 3, $"<span class=\"order-item__field-label\" {ScopeAttribute}>{label}</span> ");
        OpenScopedElement(builder, sequence + 4, "span", valueClass);
        // Non-string values such as the amount and order time are turned into text with their
        // default ToString.
        builder.AddContent(sequence + 7, value);
        builder.CloseElement();
        builder.CloseElement();
    }
}
