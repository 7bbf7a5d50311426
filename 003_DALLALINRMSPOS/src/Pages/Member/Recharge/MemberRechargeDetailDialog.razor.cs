/*
 * Shows a read-only modal with the details of one member card recharge order. OnInitializedAsync
 * first checks the operator's permission, then loads the order by OrderNo through
 * MemberApi.RechargeDetail into MemberRechargeInfo. BuildRenderTree draws the dialog from that
 * object: the header, the member card, the order rows, the gift amount and, for refunded orders,
 * the refund rows. When the object is null it shows an empty-state message instead.
 * GetOrderStatusName turns the status into a CSS modifier for the header tag, and AddInfoItem
 * writes each label/value row. ShowFullMobile is the only state changed after loading; the eye
 * icon toggles it to switch between the masked and the full phone number.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.Recharge
{
    /// <summary>
    /// Dialog with a bool result type. Both close controls call the parameterless Close, so this
    /// dialog never passes a result value of its own.
    /// </summary>
    public class MemberRechargeDetailDialog : BaseDialog<bool>
    {
        /// <summary>
        /// 样式作用域
        /// </summary>
        private const string ScopeId = "b-6g9tks20s6";

        /// <summary>
        /// 订单号
        /// </summary>
        [Parameter]
        public string OrderNo { get; set; }

        /// <summary>
        /// 充值信息
        /// </summary>
        private MemberCardRechargeResponse MemberRechargeInfo { get; set; }
        
        /// <summary>
        /// 是否显示完成手机号码
        /// </summary>
        private bool ShowFullMobile { get; set; }
        
        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
             // When the permission check fails, the method returns before loading data and before
             // calling base.OnInitializedAsync. MemberRechargeInfo then stays null and the body
             // renders the empty-state message.
             if (!await RightVerifyPower(PosOperateType.读取充值记录详情)) return;

            // A blank OrderNo skips the API call and leaves MemberRechargeInfo null, so the
            // empty-state block is shown instead.
            if (!OrderNo.IsNullOrWhiteSpace())
            {
                await InvokeInLoading(async () =>
                {
                    // The response is kept on the component and every render reads it. The true
                    // returned by the lambda is not used by this method.
                    MemberRechargeInfo = await new MemberApi().RechargeDetail(OrderNo);
                    return true;
                });
            }
            
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 获取订单状态名称
        /// </summary>
        /// <returns></returns>
        private string GetOrderStatusName(MemberOrderStatus orderStatus)
        {
            // Maps the status to a lowercase suffix that is appended to header-title__tag-color--.
            // For example, 支付成功 yields the class header-title__tag-color--paysuccess. Any value
            // without a case returns an empty string, which leaves the class ending in the bare
            // modifier prefix.
            switch (orderStatus)
            {
                case MemberOrderStatus.待支付:
                    return "tobepaid";
                case MemberOrderStatus.支付失败:
                    return "payfailed";
                case MemberOrderStatus.支付取消:
                    return "paycencel";
                case MemberOrderStatus.支付成功:
                    return "paysuccess";
                case MemberOrderStatus.退款:
                    return "refund";
                case MemberOrderStatus.部分退款:
                    return "partialrefund";
                case MemberOrderStatus.支付过期:
                    return "expired";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 输出一行 标签：值
        /// </summary>
        private static void AddInfoItem(RenderTreeBuilder builder, int sequence, string prefix, string label, object value, bool isMoney = false)
        {
            // Each call uses eight sequence numbers, sequence through sequence + 7. Callers leave
            // the next number free for the whitespace markup that follows: the order-number row at
            // 76 uses 76–83 and its separator takes 84. Keeping these numbers fixed per call site
            // lets Blazor diff the rows between renders.
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", $"{prefix}__item");
            // The two-argument AddAttribute writes the scope id as a valueless attribute so that
            // the scoped CSS selectors match this element.
            builder.AddAttribute(sequence + 2, ScopeId);
            // The label is inserted as raw markup without HTML encoding. The value below goes
            // through AddContent and is rendered as encoded text. Every caller here passes a fixed
            // literal label.
            builder.AddMarkupContent(sequence + 3, $"<label class=\"{prefix}__label\" {ScopeId}>{label}</label>\r\n");
            builder.OpenElement(sequence + 4, "span");
            // isMoney only adds the b-cn-money class to the value span. The value itself is still
            // rendered in its default string form.
            builder.AddAttribute(sequence + 5, "class", isMoney ? $"{prefix}__value b-cn-money" : $"{prefix}__value");
            builder.AddAttribute(sequence + 6, ScopeId);
            builder.AddContent(sequence + 7, value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers in this method are literal constants tied to each source position,
            // not counters. They must stay unique per position and must not overlap the
            // eight-number blocks used by AddInfoItem.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal m-modal--confirm member-recharge-info");
            builder.AddAttribute(2, "data-flag", "MemberRechargeDetailDialog");
            builder.AddAttribute(3, ScopeId);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header member-recharge-info__header");
            builder.AddAttribute(6, ScopeId);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "header-title");
            builder.AddAttribute(9, ScopeId);
            builder.AddMarkupContent(10, $"<span class=\"header-title__text\" {ScopeId}>充值订单详情</span>");
            // The status tag is drawn only once data has loaded. Otherwise the header shows just
            // the title.
            if (MemberRechargeInfo != null)
            {
                builder.OpenElement(11, "span");
                // The colour class and the visible text come from separate mappings:
                // GetOrderStatusName gives the class and the enum's GetDescription gives the text.
                builder.AddAttribute(12, "class", "header-title__tag header-title__tag-color  header-title__tag-color--" + GetOrderStatusName(MemberRechargeInfo.OrderStatus));
                builder.AddAttribute(13, ScopeId);
                builder.AddContent(14, MemberRechargeInfo.OrderStatus.GetDescription());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n\r\n        ");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-modal__close-btn member-recharge-info__close-btn");
            // new Func<Task>(Close) selects the parameterless Close overload. The footer button
            // uses the same callback, so both ways of leaving behave alike.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(19, ScopeId);
            builder.AddMarkupContent(20, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n    ");

            // 内容
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "m-modal__body member-recharge-info__body");
            builder.AddAttribute(24, ScopeId);
            // Everything inside this branch reads MemberRechargeInfo. The else branch at the end
            // emits a single empty-state block at sequence 208.
            if (MemberRechargeInfo != null)
            {
                // 会员卡信息
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "card");
                builder.AddAttribute(27, ScopeId);
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "card__base-info");
                builder.AddAttribute(30, ScopeId);
                builder.OpenElement(31, "span");
                builder.AddAttribute(32, ScopeId);
                builder.AddContent(33, MemberRechargeInfo.Name);
                builder.CloseElement();
                builder.AddMarkupContent(34, "\r\n                    ");
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, "class", "card__type-tag");
                builder.AddAttribute(37, ScopeId);
                builder.AddContent(38, MemberRechargeInfo.CardTypeName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(39, "\r\n                ");
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "card__other-info");
                builder.AddAttribute(42, ScopeId);
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "card__other-info-item");
                builder.AddAttribute(45, ScopeId);
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "card__phone");
                builder.AddAttribute(48, ScopeId);
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "lass", "member-info__info-text");
                builder.AddAttribute(51, ScopeId);
                // Shows the raw mobile number when ShowFullMobile is true, otherwise the string
                // produced by CommonUtil.HideMoblie.
                builder.AddContent(52, ShowFullMobile ? MemberRechargeInfo.Mobile : CommonUtil.HideMoblie(MemberRechargeInfo.Mobile));
                builder.CloseElement();
                builder.AddMarkupContent(53, "\r\n                            ");
                builder.OpenElement(54, "i");
                // The icon names the next action: icon-hide while the full number is shown,
                // icon-show while it is masked.
                builder.AddAttribute(55, "class", "iconfont " + (ShowFullMobile ? "icon-hide" : "icon-show"));
                // The handler only flips ShowFullMobile. Because the EventCallback has this
                // component as its receiver, Blazor re-renders the component after the click, so
                // the number and the icon switch together.
                builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ShowFullMobile = !ShowFullMobile; }));
                builder.AddAttribute(57, ScopeId);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(58, "\r\n                        ");
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "card__other-info-item");
                builder.AddAttribute(61, ScopeId);
                builder.OpenElement(62, "span");
                builder.AddAttribute(63, ScopeId);
                builder.AddContent(64, MemberRechargeInfo.CardFaceNo);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(65, "\r\n                ");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "card__level-tag");
                builder.AddAttribute(68, ScopeId);
                builder.AddMarkupContent(69, $"<img class=\"card__level-tag-img\" src=\"/images/member/member_vip.png\" {ScopeId}>\r\n                    ");
                builder.OpenElement(70, "span");
                builder.AddAttribute(71, ScopeId);
                builder.AddContent(72, MemberRechargeInfo.LevelName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // 订单信息
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "order-info");
                builder.AddAttribute(75, ScopeId);
                AddInfoItem(builder, 76, "order-info", "订单号：", MemberRechargeInfo.VoucherNo);
                builder.AddMarkupContent(84, "\r\n                ");
                AddInfoItem(builder, 85, "order-info", "交易类型：", MemberRechargeInfo.RechargeType.GetDescription());
                builder.AddMarkupContent(93, "\r\n                ");
                // The transaction amount is paid plus gifted money. With RechargeAmount 100 and
                // GiftAmount 20 this row renders 120, the next row shows the 100 actually paid,
                // and the gift row further down shows 20.
                AddInfoItem(builder, 94, "order-info", "交易金额：", MemberRechargeInfo.RechargeAmount + MemberRechargeInfo.GiftAmount, true);
                builder.AddMarkupContent(102, "\r\n                ");
                AddInfoItem(builder, 103, "order-info", "付款金额：", MemberRechargeInfo.RechargeAmount, true);
                builder.AddMarkupContent(111, "\r\n                ");
                AddInfoItem(builder, 112, "order-info", "支付方式：", MemberRechargeInfo.PaymentPatternName);
                builder.AddMarkupContent(120, "\r\n                ");
                AddInfoItem(builder, 121, "order-info", "来源：", MemberRechargeInfo.SourceType.GetDescription());
                builder.AddMarkupContent(129, "\r\n                ");
                AddInfoItem(builder, 130, "order-info", "经手人：", MemberRechargeInfo.CreateName);
                builder.CloseElement();

                // 赠送信息
                builder.OpenElement(138, "div");
                builder.AddAttribute(139, "class", "other-info");
                builder.AddAttribute(140, ScopeId);
                AddInfoItem(builder, 141, "other-info", "赠送金额：", MemberRechargeInfo.GiftAmount, true);
                builder.CloseElement();

                // 退款信息
                if (MemberRechargeInfo.OrderStatus == MemberOrderStatus.部分退款 || MemberRechargeInfo.OrderStatus == MemberOrderStatus.退款)
                {
                    // This block is drawn only for statuses 部分退款 and 退款. For other statuses the
                    // body ends after the gift-amount row.
                    builder.OpenElement(149, "div");
                    builder.AddAttribute(150, "class", "other-info");
                    builder.AddAttribute(151, ScopeId);
                    AddInfoItem(builder, 152, "other-info", "退款本金金额：", MemberRechargeInfo.RefundSelfAmount, true);
                    builder.AddMarkupContent(160, "\r\n                    ");
                    AddInfoItem(builder, 161, "other-info", "退回赠送金额：", MemberRechargeInfo.RefundGiveAmount, true);
                    builder.AddMarkupContent(169, "\r\n                    ");
                    AddInfoItem(builder, 170, "other-info", "退回积分：", MemberRechargeInfo.RefundScore, true);
                    // With a null coupon list, ?. turns the comparison into null > 0, which is
                    // false. The coupon table is therefore skipped for both null and empty lists.
                    if (MemberRechargeInfo.RefundGiveCoupons?.Count > 0)
                    {
                        builder.OpenElement(178, "div");
                        builder.AddAttribute(179, "class", "other-info__item");
                        builder.AddAttribute(180, ScopeId);
                        builder.AddMarkupContent(181, $"<label class=\"other-info__label\" {ScopeId}>退回优惠券：</label>\r\n                            ");
                        builder.OpenElement(182, "div");
                        builder.AddAttribute(183, "class", "other-info__extrol");
                        builder.AddAttribute(184, ScopeId);
                        builder.OpenElement(185, "table");
                        builder.AddAttribute(186, "class", "m-table");
                        builder.AddAttribute(187, ScopeId);
                        builder.AddMarkupContent(188, $"<thead {ScopeId}><tr {ScopeId}><th {ScopeId}>优惠券</th>\r\n                                            <th {ScopeId}>赠送数量</th></tr></thead>\r\n                                    ");
                        builder.OpenElement(189, "tbody");
                        builder.AddAttribute(190, ScopeId);
                        // Every row reuses sequence numbers 191–199. No key is set, so Blazor
                        // matches the rows by position when the list changes.
                        foreach (var coupon in MemberRechargeInfo.RefundGiveCoupons)
                        {
                            builder.OpenElement(191, "tr");
                            builder.AddAttribute(192, ScopeId);
                            builder.OpenElement(193, "td");
                            builder.AddAttribute(194, ScopeId);
                            builder.AddContent(195, coupon.TemplateName);
                            builder.CloseElement();
                            builder.AddMarkupContent(196, "\r\n                                                ");
                            builder.OpenElement(197, "td");
                            builder.AddAttribute(198, ScopeId);
                            builder.AddContent(199, coupon.GiveCount);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    // The refund time row starts at 200, so its block 200–207 ends just before the
                    // empty-state markup at 208.
                    AddInfoItem(builder, 200, "other-info", "退款时间：", MemberRechargeInfo.RefundTime, true);
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown when the permission check failed, when OrderNo was blank, or when the API
                // returned no data.
                builder.AddMarkupContent(208, $"<div class=\"m-modal__empty\" {ScopeId}><div class=\"m-modal__empty-text\" {ScopeId}>没有充值记录信息</div></div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(209, "\r\n    ");

            // 底部按钮
            builder.OpenElement(210, "div");
            builder.AddAttribute(211, "class", "m-modal__footer member-recharge-info__footer");
            builder.AddAttribute(212, ScopeId);
            builder.OpenElement(213, "div");
            builder.AddAttribute(214, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(215, ScopeId);
            builder.OpenElement(216, "button");
            builder.AddAttribute(217, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(218, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(219, ScopeId);
            builder.AddMarkupContent(220, "关闭");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the root modal div opened at the start of the method.
            builder.CloseElement();
        }
    }
}
