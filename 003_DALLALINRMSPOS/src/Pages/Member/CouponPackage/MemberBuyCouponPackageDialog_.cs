/*
 * Builds the dialog's markup as a render tree: a header with a title and close icon, then, when a
 * member card is present, a body and a footer, and otherwise a no-member message. The body shows
 * the card summary, the list of buyable packages with the payment picker, and the selected
 * package's coupon templates with their counts; the footer shows the price to settle plus close
 * and buy buttons. Clicks lead back into the other half of the class: a package row calls
 * OnCouponPackageChange, the buy button calls OnSubmit, and the payment picker writes
 * CurrentPayment through its change callback. The values shown come from the state those methods
 * fill, so each re-render reflects the latest selection and loaded data.
 */
#pragma warning disable 1591

namespace DALLALIN.RMS.POS.Pages.Member.CouponPackage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using BootstrapBlazor.Components;
    using DALLALIN.RMS.POS.Components;
    using DALLALIN.RMS.POS.Components.Cores;
    using DALLALIN.RMS.POS.Pages.Components;
    using DALLALIN.RMS.BusinessLogicCommon.Models;
    using DALLALIN.RMS.Models.Entitys;
    using DALLALIN.RMS.Models.ResponseModel.Coupon;

    public partial class MemberBuyCouponPackageDialog : BaseDialog<DialogResult>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Integer arguments are Blazor sequence numbers, each fixed to one source position,
        /// including inside loops, so the renderer's diff can match frames between renders;
        /// changing or reusing them alters that matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Root element of the modal; every branch below renders inside it and it is closed at
            // the end of the method.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "m-modal coupon-package-modal");
            __builder.AddAttribute(2, "data-flag", "MemberBuyCouponPackageDialog");
            // The same valueless attribute is repeated on each element and markup fragment in this
            // tree; an added element needs it as well to match the others.
            __builder.AddAttribute(3, "b-yactwt05q9");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "m-modal__header");
            __builder.AddAttribute(6, "b-yactwt05q9");
            __builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-yactwt05q9>购买券包</div>\r\n        ");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Header close icon and the footer close button both call Close, so either dismisses
            // the dialog without a result of Yes.
            __builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            __builder.AddAttribute(11, "b-yactwt05q9");
            __builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-yactwt05q9></i>");
            __builder.CloseElement();
            __builder.CloseElement();
            // Without a card, the body, package list and buy button are never rendered, so
            // OnSubmit cannot be reached; the else branch shows the no-member message instead.
            if (CurrentMemberCard != null)
            {
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "class", "m-modal__body coupon-package-modal__body");
                __builder.AddAttribute(15, "b-yactwt05q9");
                __builder.OpenElement(16, "div");
                __builder.AddAttribute(17, "class", "content-layout");
                __builder.AddAttribute(18, "b-yactwt05q9");
                __builder.OpenElement(19, "div");
                __builder.AddAttribute(20, "class", "content-layout__header");
                __builder.AddAttribute(21, "b-yactwt05q9");
                __builder.OpenComponent<MemberCardInfoMiniComp>(22);
                // TypeCheck fixes the argument's static type as CardVModel, so CurrentMemberCard
                // must stay assignable to that type for this parameter to bind.
                __builder.AddComponentParameter(23, "MemberCard", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<CardVModel>(CurrentMemberCard));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(24, "\r\n                ");
                __builder.OpenElement(25, "div");
                __builder.AddAttribute(26, "class", "content-layout__body");
                __builder.AddAttribute(27, "b-yactwt05q9");
                __builder.OpenElement(28, "div");
                __builder.AddAttribute(29, "class", "coupon-package");
                __builder.AddAttribute(30, "b-yactwt05q9");
                __builder.OpenElement(31, "div");
                __builder.AddAttribute(32, "class", "coupon-package__left");
                __builder.AddAttribute(33, "b-yactwt05q9");
                // The null-conditional count treats a null list like an empty one; either case
                // replaces both the package list and the payment picker with the empty-list
                // message.
                if (CouponPackages?.Count > 0)
                {
                    __builder.OpenElement(34, "div");
                    __builder.AddAttribute(35, "class", "coupon-package-list");
                    __builder.AddAttribute(36, "b-yactwt05q9");
                    // Each row's click lambda captures that iteration's item, so clicking a row
                    // selects exactly that package.
                    foreach (var item in CouponPackages)
                    {
                        __builder.OpenElement(37, "div");
                        // A row gets the selected class when its Id equals the current package's
                        // Id; with CurrentCouponPackage null, no row is marked.
                        __builder.AddAttribute(38, "class", "coupon-package-list__item " + (CurrentCouponPackage?.Id == item.Id ? "selected" : ""));
                        __builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCouponPackageChange(item)));
                        __builder.AddAttribute(40, "b-yactwt05q9");
                        __builder.OpenElement(41, "div");
                        __builder.AddAttribute(42, "class", "coupon-package-list__item-row");
                        __builder.AddAttribute(43, "b-yactwt05q9");
                        __builder.OpenElement(44, "span");
                        __builder.AddAttribute(45, "class", "coupon-package-list__item-name");
                        __builder.AddAttribute(46, "b-yactwt05q9");
                        __builder.AddContent(47, item.PackageName);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(48, "\r\n                                            ");
                        __builder.OpenElement(49, "div");
                        __builder.AddAttribute(50, "class", "coupon-package-list__item-row");
                        __builder.AddAttribute(51, "b-yactwt05q9");
                        __builder.OpenElement(52, "span");
                        __builder.AddAttribute(53, "class", "coupon-package-list__item-desc");
                        __builder.AddAttribute(54, "b-yactwt05q9");
                        __builder.AddMarkupContent(55, "共");
                        // The coupon total is the sum of Count over the package's gift coupons;
                        // for example, gift entries with counts 2 and 3 display 5.
                        __builder.AddContent(56, item.GiftConfigModel.GiveCoupons.Sum(m => m.Count));
                        __builder.AddMarkupContent(57, "张");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(58, "\r\n                                                ");
                        __builder.OpenElement(59, "span");
                        __builder.AddAttribute(60, "class", "coupon-package-list__item-amout b-cn-money");
                        __builder.AddAttribute(61, "b-yactwt05q9");
                        // Raw package price; the money class on the span handles its display
                        // style.
                        __builder.AddContent(62, item.Price);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(63, "\r\n                                ");
                    __builder.OpenElement(64, "div");
                    __builder.AddAttribute(65, "class", "pay-method");
                    __builder.AddAttribute(66, "b-yactwt05q9");
                    __builder.AddMarkupContent(67, "<div class=\"pay-method__title\" b-yactwt05q9>选择支付方式</div>\r\n                                    ");
                    __builder.OpenElement(68, "div");
                    __builder.AddAttribute(69, "class", "pay-method__content");
                    __builder.AddAttribute(70, "b-yactwt05q9");
                    __builder.OpenComponent<PaymentListComp>(71);
                    // The picker receives the filtered list and the current choice, and its change
                    // callback assigns the picked payment back to CurrentPayment, which
                    // OnBuyCouponPackage reads when building the request.
                    __builder.AddComponentParameter(72, "PaymentList", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<BiPaymentPatternInfo>>(AllPayments));
                    __builder.AddComponentParameter(73, "CurrentPayment", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BiPaymentPatternInfo>(CurrentPayment));
                    __builder.AddComponentParameter(74, "CurrentPaymentChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<BiPaymentPatternInfo>>(EventCallback.Factory.Create<BiPaymentPatternInfo>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => CurrentPayment = __value, CurrentPayment))));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    // Shown when no package survived the scope filter, or before packages have
                    // loaded.
                    __builder.AddMarkupContent(75, "<div class=\"m-empty\" b-yactwt05q9><div class=\"m-empty__text\" b-yactwt05q9>没有可购买的券包</div></div>");
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(76, "\r\n                        ");
                __builder.OpenElement(77, "div");
                __builder.AddAttribute(78, "class", "coupon-package__right");
                __builder.AddAttribute(79, "b-yactwt05q9");
                // Before loading finishes this is the empty initial instance, so the panel renders
                // with no name and no templates; it becomes null only after selecting from an
                // empty list, which shows the prompt in the else branch.
                if (CurrentCouponPackage != null)
                {
                    __builder.OpenElement(80, "div");
                    __builder.AddAttribute(81, "class", "coupon-current-choosse");
                    __builder.AddAttribute(82, "b-yactwt05q9");
                    __builder.OpenElement(83, "div");
                    __builder.AddAttribute(84, "class", "coupon-current-choosse__header");
                    __builder.AddAttribute(85, "b-yactwt05q9");
                    __builder.OpenElement(86, "div");
                    __builder.AddAttribute(87, "class", "coupon-current-choosse__header-title");
                    __builder.AddAttribute(88, "b-yactwt05q9");
                    __builder.AddMarkupContent(89, "<span class=\"coupon-current-choosse__header-title-text\" b-yactwt05q9>当前选择：</span>\r\n                                            ");
                    __builder.OpenElement(90, "div");
                    __builder.AddAttribute(91, "class", "coupon-current-choosse__header-title-package");
                    __builder.AddAttribute(92, "b-yactwt05q9");
                    __builder.AddContent(93, CurrentCouponPackage?.PackageName);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(94, "\r\n                               \r\n                                    ");
                    __builder.OpenElement(95, "div");
                    __builder.AddAttribute(96, "class", "coupon-current-choosse__body");
                    __builder.AddAttribute(97, "b-yactwt05q9");
                    __builder.OpenElement(98, "div");
                    __builder.AddAttribute(99, "class", "package-detail");
                    __builder.AddAttribute(100, "b-yactwt05q9");
                    // A null template list is replaced by a throwaway empty list, so the loop
                    // simply renders nothing.
                    foreach (var item in CouponTemplates ?? new List<CouponTemplateResponse>())
                    {
                        __builder.OpenElement(101, "div");
                        __builder.AddAttribute(102, "class", "package-detail__item");
                        __builder.AddAttribute(103, "b-yactwt05q9");
                        __builder.OpenElement(104, "span");
                        __builder.AddAttribute(105, "class", "package-detail__item-tag");
                        __builder.AddAttribute(106, "b-yactwt05q9");
                        __builder.AddContent(107, item.CouponTypeStr);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(108, "\r\n                                                    ");
                        __builder.OpenElement(109, "span");
                        __builder.AddAttribute(110, "class", "package-detail__item-label");
                        __builder.AddAttribute(111, "b-yactwt05q9");
                        __builder.AddContent(112, item.CouponTemplateName);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(113, "\r\n                                                    ");
                        __builder.OpenElement(114, "span");
                        __builder.AddAttribute(115, "class", "package-detail__item-amount");
                        __builder.AddAttribute(116, "b-yactwt05q9");
                        __builder.AddMarkupContent(117, "<span class=\"package-detail__item-mark\" b-yactwt05q9>x</span>\r\n                                                        ");
                        __builder.OpenElement(118, "span");
                        __builder.AddAttribute(119, "b-yactwt05q9");
                        // Quantity is looked up by CouponTemplateId among the package's gift
                        // coupons; a template with no matching entry renders nothing after the x.
                        __builder.AddContent(120, CurrentCouponPackage?.GiftConfigModel?.GiveCoupons?.FirstOrDefault(x => x.CouponTemplateId == item.CouponTemplateId)?.Count);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    // Prompt shown when no package is selected.
                    __builder.AddMarkupContent(121, "<div class=\"m-empty\" b-yactwt05q9><div class=\"m-empty__text\" b-yactwt05q9>请选择券包</div></div>");
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(122, "\r\n        ");
                __builder.OpenElement(123, "div");
                __builder.AddAttribute(124, "class", "m-modal__footer coupon-package-modal__footer");
                __builder.AddAttribute(125, "b-yactwt05q9");
                __builder.OpenElement(126, "div");
                __builder.AddAttribute(127, "class", "actions");
                __builder.AddAttribute(128, "b-yactwt05q9");
                __builder.OpenElement(129, "div");
                __builder.AddAttribute(130, "class", "actions__left");
                __builder.AddAttribute(131, "b-yactwt05q9");
                __builder.OpenElement(132, "div");
                __builder.AddAttribute(133, "class", "actions__total");
                __builder.AddAttribute(134, "b-yactwt05q9");
                __builder.AddMarkupContent(135, "<span class=\"actions__total-label\" b-yactwt05q9>结算</span>\r\n                        ");
                __builder.OpenElement(136, "span");
                __builder.AddAttribute(137, "class", "actions__total-value b-cn-money");
                __builder.AddAttribute(138, "b-yactwt05q9");
                // Settlement total is the selected package's price and is blank when no package is
                // selected.
                __builder.AddContent(139, CurrentCouponPackage?.Price);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(140, "\r\n                ");
                __builder.OpenElement(141, "div");
                __builder.AddAttribute(142, "class", "actions__right");
                __builder.AddAttribute(143, "b-yactwt05q9");
                __builder.OpenElement(144, "button");
                __builder.AddAttribute(145, "class", "m-btn m-btn--default m-btn--xl");
                // Same Close handler as the header icon.
                __builder.AddAttribute(146, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                __builder.AddAttribute(147, "b-yactwt05q9");
                __builder.AddMarkupContent(148, "关闭");
                __builder.CloseElement();
                __builder.AddMarkupContent(149, "\r\n                    ");
                __builder.OpenElement(150, "button");
                __builder.AddAttribute(151, "class", "m-btn m-btn--primary-gradient m-btn--xl");
                // Buy button runs OnSubmit, which hands straight over to OnBuyCouponPackage.
                __builder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSubmit));
                __builder.AddAttribute(153, "b-yactwt05q9");
                __builder.AddMarkupContent(154, "立即购买");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                // Shown in place of the body and footer when the dialog was opened without a
                // member card.
                __builder.AddMarkupContent(155, "<div class=\"m-modal__body coupon-package-modal__body\" b-yactwt05q9><div class=\"m-modal__empty\" b-yactwt05q9><div class=\"m-modal__empty-text\" b-yactwt05q9>没有会员信息</div></div></div>");
            }
            __builder.CloseElement();
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
