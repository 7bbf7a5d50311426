/*
 * Shows the details of one coupon-package sale order in a dialog whose render tree is built by
 * hand. On initialization, a non-blank OrderNo is passed to the member API inside InvokeInLoading,
 * and the result is stored in OrderInfo. BuildRenderTree then draws three parts. The header holds
 * a title and, once an order is loaded, a status tag. The body holds either the order's
 * label/value rows or an empty-state message. The footer holds a close button. Each info row comes
 * from BuildInfoItem inside its own render region, and every element carries the ScopeId attribute
 * so the style-isolation rules still match.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.CouponPackage;

/// <summary>
/// 优惠券券包出售详情弹窗
/// </summary>
public class MemberCouponPackageBuyDetailDialog : BaseDialog<bool>
{
    /// <summary>
    /// 样式隔离标识
    /// </summary>
    private const string ScopeId = "b-bt5ulg0nm5";

    /// <summary>
    /// 订单号
    /// </summary>
    [Parameter]
    public string OrderNo { get; set; }

    /// <summary>
    /// 出售详情
    /// </summary>
    private MemberBuyCouponPackageResponse? OrderInfo { get; set; }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // A blank order number skips the query entirely, leaving OrderInfo null so the body
        // renders the empty-state message instead of rows.
        if (!OrderNo.IsNullOrWhiteSpace())
        {
            await InvokeInLoading(async () =>
            {
                // The returned true is not used here; only the assignment to OrderInfo matters to
                // the render.
                OrderInfo = await new MemberApi().QueryBuyCouponPackageDetail(OrderNo);
                return true;
            });
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 获取订单状态名称
    /// </summary>
    /// <param name="orderStatus">订单状态</param>
    private string GetOrderStatusName(BusinessLogicCommon.Enums.Member.MemberOrderStatus orderStatus)
    {
        // Maps a status to a lowercase CSS modifier suffix, e.g. PaySuccess gives "paysuccess" and
        // so the class header-title__tag-color--paysuccess; any other status yields "", leaving
        // the class ending in "--".
        return orderStatus switch
        {
            BusinessLogicCommon.Enums.Member.MemberOrderStatus.ToBePaid => "tobepaid",
            BusinessLogicCommon.Enums.Member.MemberOrderStatus.PayFailed => "payfailed",
            BusinessLogicCommon.Enums.Member.MemberOrderStatus.PayCencel => "paycencel",
            BusinessLogicCommon.Enums.Member.MemberOrderStatus.PaySuccess => "paysuccess",
            BusinessLogicCommon.Enums.Member.MemberOrderStatus.Refund => "refund",
            BusinessLogicCommon.Enums.Member.MemberOrderStatus.PartialRefund => "partialrefund",
            BusinessLogicCommon.Enums.Member.MemberOrderStatus.Expired => "expired",
            _ => "",
        };
    }

    /// <summary>
    /// 构建弹窗内容
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal coupon-package-buy-detail-modal");
        builder.AddAttribute(2, "data-flag", nameof(MemberCouponPackageBuyDetailDialog));
        // With no value, AddAttribute emits a bare attribute named by ScopeId, which is what the
        // isolated style selectors match on.
        builder.AddAttribute(3, ScopeId);

        // 头部
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__header coupon-package-buy-detail-modal__header");
        builder.AddAttribute(12, ScopeId);

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "header-title");
        builder.AddAttribute(15, ScopeId);
        // Raw markup bypasses AddAttribute, so ScopeId has to be interpolated into the tag text to
        // keep the inner span styled.
        builder.AddMarkupContent(16, $"<span class=\"header-title__text\" {ScopeId}>券包订单详情</span>");
        // The status tag is drawn only after a successful load, since both its class and its text
        // read OrderInfo.OrderStatus.
        if (OrderInfo != null)
        {
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "header-title__tag header-title__tag-color  header-title__tag-color--" + GetOrderStatusName(OrderInfo.OrderStatus));
            builder.AddAttribute(19, ScopeId);
            builder.AddContent(20, OrderInfo.OrderStatus.GetDescription());
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "m-modal__close-btn coupon-package-buy-detail-modal__close-btn");
        // The header close icon and the footer button both invoke the same Close handler inherited
        // from the base dialog.
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(24, ScopeId);
        builder.AddMarkupContent(25, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
        builder.CloseElement();

        builder.CloseElement();

        // 内容
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "m-modal__body coupon-package-buy-detail-modal__body");
        builder.AddAttribute(32, ScopeId);
        if (OrderInfo != null)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "order-info");
            builder.AddAttribute(35, ScopeId);

            // Each row passes its own outer sequence number (40–49), and BuildInfoItem opens a
            // region with it, so the inner sequence numbers 0–10 repeat per row without colliding.
            BuildInfoItem(builder, 40, "订单号：", OrderInfo.VoucherNo);
            BuildInfoItem(builder, 41, "手机号码：", OrderInfo.Mobile);
            BuildInfoItem(builder, 42, "卡号：", OrderInfo.CardFaceNo);
            BuildInfoItem(builder, 43, "会员名：", OrderInfo.MemberName);
            BuildInfoItem(builder, 44, "交易类型：", "券包售卖订单");
            // The amount is passed as an object, so AddContent renders its string form with no
            // currency formatting applied here.
            BuildInfoItem(builder, 45, "交易金额：", OrderInfo.PayAmount);
            BuildInfoItem(builder, 46, "支付方式：", OrderInfo.PaymentPatternName);
            BuildInfoItem(builder, 47, "来源：", OrderInfo.SourceType.GetDescription());
            BuildInfoItem(builder, 48, "券包名称：", OrderInfo.CouponPackageName);
            // The refund reason row appears only for a full Refund; a PartialRefund order shows no
            // reason row.
            if (OrderInfo.OrderStatus == BusinessLogicCommon.Enums.Member.MemberOrderStatus.Refund)
            {
                BuildInfoItem(builder, 49, "退款原因：", OrderInfo.Reason);
            }

            builder.CloseElement();
        }
        else
        {
            // Reached both when no order number was given and when the query left OrderInfo null.
            builder.AddMarkupContent(50, $"<div class=\"m-modal__empty\" {ScopeId}><span class=\"m-modal__empty-text\" {ScopeId}>没有购买优惠券券包单记录信息</span></div>");
        }
        builder.CloseElement();

        // 底部
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "m-modal__footer");
        builder.AddAttribute(62, ScopeId);
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(65, ScopeId);
        builder.OpenElement(66, "button");
        builder.AddAttribute(67, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(69, ScopeId);
        builder.AddMarkupContent(70, "关闭");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 构建订单信息行
    /// </summary>
    /// <param name="builder">渲染树</param>
    /// <param name="sequence">区域序号</param>
    /// <param name="label">标签</param>
    /// <param name="value">值</param>
    private static void BuildInfoItem(RenderTreeBuilder builder, int sequence, string label, object? value)
    {
        // The region gives this row a private sequence space, so the fixed numbers below stay
        // stable across repeated calls.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "order-info__item");
        builder.AddAttribute(2, ScopeId);

        builder.OpenElement(3, "label");
        builder.AddAttribute(4, "class", "order-info__label");
        builder.AddAttribute(5, ScopeId);
        builder.AddContent(6, label);
        builder.CloseElement();

        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "order-info__value");
        builder.AddAttribute(9, ScopeId);
        // Taking object lets strings and amounts share one helper; a null value renders an empty
        // span next to its label.
        builder.AddContent(10, value);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }
}
