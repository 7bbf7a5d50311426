/*
 * Asks the operator to confirm which coupons are given to a member and how many of each. The
 * header shows the member's name and mobile, and every coupon template gets a card with a stepper
 * bound to its `GiveCount`. The steppers write straight into the `CouponTemplateResponse` objects
 * passed in, so the caller's list carries the adjusted counts once the dialog closes. Confirming
 * closes with `DialogResult.Yes` only when no template has a count of zero or less. Cancelling, or
 * the close icon, closes with `DialogResult.No`.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.Member
{
    /// <summary>
    /// 会员发券确认弹窗
    /// </summary>
    public class MemberPushCouponConfirmDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Must be supplied: `Sumbit` reads it directly, while the render loop falls back to an
        /// empty list when it is null.
        /// </summary>
        [Parameter]
        public List<CouponTemplateResponse> CouponTemplates { get; set; } = null!;

        /// <summary>
        /// Only `MemberName` and `Mobile` are read, and they are shown in the header tip.
        /// </summary>
        [Parameter]
        public CardDetailVModel CurrentMemberCard { get; set; } = null!;

        /// <summary>
        /// Finds the first template whose count is not positive. With counts [2, 0, 1], the second
        /// template is named in the error and the dialog stays open. With [1, 3], it closes with
        /// Yes. An empty list has no match, so it also closes with Yes.
        /// </summary>
        async Task Sumbit()
        {
            var c = CouponTemplates.Where(t => t.GiveCount <= 0).FirstOrDefault();
            if (c != null)
            {
                await AlertDialog.ShowErrorMessage($"票券 {c.CouponTemplateName} 发券数量不能为0");
                return;
            }
            await Close(DialogResult.Yes);
        }

        /// <summary>
        /// Both the header close icon and the cancel button route here, so any dismissal other than
        /// confirming yields No.
        /// </summary>
        public override async Task Close()
        {
            await base.Close(DialogResult.No);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal coupon-confirm-modal");
            builder.AddAttribute(2, "data-flag", "MemberPushCouponConfirmDialog");

            // 标题栏
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.AddMarkupContent(5, "<div class=\"m-modal__title\">发券确认提醒</div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-modal__close-btn");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__body coupon-confirm-modal__body");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "coupon");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "coupon__header");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "coupon__header-tip");
            builder.AddContent(18, "将为会员【");
            builder.AddContent(19, CurrentMemberCard.MemberName);
            builder.AddContent(20, "】（手机号：");
            builder.AddContent(21, CurrentMemberCard.Mobile);
            builder.AddContent(22, "）发放以下优惠券请核确认！");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "coupon__body");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "coupon-list");

            // One coupon card is rendered per template, in list order; the sequence numbers repeat
            // for every iteration, and no keys are set.
            foreach (var item in CouponTemplates ?? new List<CouponTemplateResponse>())
            {
                builder.OpenElement(27, "div");
                // A card is highlighted as selected only while its count is above zero, so
                // lowering a stepper to 0 removes the highlight on the next render.
                builder.AddAttribute(28, "class", "b-coupon b-coupon--410x112 " + (item.GiveCount > 0 ? "selected" : ""));
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "b-coupon__content");

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "b-coupon__left");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "b-coupon__preferential");
                builder.AddContent(35, item.PreferentialStr);
                builder.CloseElement();
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "b-coupon__threshold");
                builder.AddContent(38, item.CouponThreshold);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "b-coupon__right");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "b-coupon__name");
                builder.AddContent(43, item.CouponTemplateName);
                builder.CloseElement();
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "b-coupon__type");
                builder.AddContent(46, item.CouponTypeStr);
                builder.CloseElement();

                // 发券数量
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "b-coupon__stepper");
                // The stepper allows values from 0 to 999 in steps of 1, but a value of 0 is still
                // rejected by `Sumbit`.
                builder.OpenComponent<BootstrapInputNumber<int>>(49);
                builder.AddComponentParameter(50, "ShowButton", true);
                builder.AddComponentParameter(51, "Min", "0");
                builder.AddComponentParameter(52, "Max", "999");
                builder.AddComponentParameter(53, "Step", "1");
                builder.AddComponentParameter(54, "Value", item.GiveCount);
                // The lambda captures the foreach variable, which C# creates fresh for each
                // iteration, so each stepper updates only its own template.
                builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<int>(this, value => item.GiveCount = value));
                // `ValueExpression` identifies the bound `GiveCount` member for the input
                // component, alongside `Value` and `ValueChanged`, to form the two-way binding.
                builder.AddComponentParameter(56, "ValueExpression", (Expression<Func<int>>)(() => item.GiveCount));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "d-flex justify-content-between align-items-center");
                builder.AddAttribute(59, "style", "margin-top: auto;");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "b-coupon__expired");
                builder.AddAttribute(62, "style", "flex: 1;");
                // Validity text comes from the template's time configuration, not from the
                // template itself.
                builder.AddContent(63, item.TimeConfigModel.ValidityPeriodStr);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "m-modal__footer coupon-confirm-modal__footer");
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "footer-btns");
            builder.OpenElement(68, "button");
            builder.AddAttribute(69, "class", "m-btn m-btn--default m-btn--xl");
            builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddContent(71, "取消");
            builder.CloseElement();
            builder.OpenElement(72, "button");
            builder.AddAttribute(73, "class", "m-btn m-btn--primary-gradient m-btn--xl");
            // Confirming runs validation first, so a click can leave the dialog open with an error
            // message instead of closing it.
            builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Sumbit));
            builder.AddContent(75, "确认发券");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
