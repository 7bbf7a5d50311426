/*
 * Shows a modal with the details of one coupon package: its name and a card for each coupon
 * template linked to it. When the package parameter is set, initialization awaits a fetch of the
 * templates by package id. Until that fetch completes, the list is null and the package block
 * renders with an empty content area. Each template is drawn by RenderCoupon inside its own
 * region, so its sequence numbers restart and do not clash with the dialog's own. Both the header
 * close icon and the footer button call Close() with no argument.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.CouponPackage;

public class CouponPackageDetailDialog : BaseDialog<bool>
{
    /// <summary>
    /// The same value is put on every element and written into every raw markup string. Markup
    /// added with AddMarkupContent carries only what is in the string, so a change here must reach
    /// those strings too.
    /// </summary>
    private const string CssScope = "b-jb08398xy1";

    /// <summary>
    /// 券包信息
    /// </summary>
    [Parameter]
    public CouponPackageResponse CouponPackageInfo { get; set; }
    /// <summary>
    /// 券包关联券模板
    /// </summary>
    private List<CouponTemplateResponse> CouponTemplates { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // With no package there is no id to query, so the fetch is skipped and the body shows the
        // empty message instead.
        if (CouponPackageInfo != null)
        {
            // The true returned by the lambda is not used here; the useful result is the
            // assignment to CouponTemplates.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
               CouponTemplates = await new CouponApi().GetCouponTemplateByPackageId(CouponPackageInfo.Id);

               return true;
            });
        }
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the Blazor diff can match each output position across
    /// renders. For that reason each branch and the loop use their own numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal coupon-package-modal");
        builder.AddAttribute(2, "data-flag", nameof(CouponPackageDetailDialog));
        // AddAttribute with only a name adds the marker as a present, value-less attribute on the
        // open element.
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>券包详情</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // The footer button wires the same Close() call, so the caller cannot tell which of the
        // two was used.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body");
        builder.AddAttribute(15, CssScope);
        // If no package was passed, an empty-state message is rendered in place of the package
        // block.
        if (CouponPackageInfo != null)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "coupon-package");
            builder.AddAttribute(18, CssScope);
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "coupon-package__title");
            builder.AddAttribute(21, CssScope);
            builder.AddContent(22, CouponPackageInfo.PackageName);
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "coupon-package__content");
            builder.AddAttribute(25, CssScope);
            // Example: a package whose templates came back as an empty list renders its title and
            // an empty content div, with no coupon-list wrapper.
            if (CouponTemplates != null && CouponTemplates.Count > 0)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "coupon-package__coupon-list");
                builder.AddAttribute(28, CssScope);
                foreach (var template in CouponTemplates)
                {
                    // Every template is emitted at the same sequence 29. The region opened in
                    // RenderCoupon lets the diff treat each one as a repeat of one source
                    // position.
                    RenderCoupon(builder, 29, template);
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(30, $"<div class=\"m-modal__empty\" {CssScope}><div class=\"m-modal__empty-text\" {CssScope}>没有优惠券信息</div></div>");
        }
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "m-modal__footer");
        builder.AddAttribute(33, CssScope);
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(36, CssScope);
        builder.OpenElement(37, "button");
        builder.AddAttribute(38, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddAttribute(40, CssScope);
        builder.AddContent(41, "知道了");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Draws one coupon card inside a region, so its inner sequence numbers start again at 0 and
    /// cannot collide with the caller's. The left side holds the discount text and threshold; the
    /// right side holds the name, type, validity period and count. It reads
    /// template.TimeConfigModel.ValidityPeriodStr, so TimeConfigModel has to be set on every
    /// template passed in.
    /// </summary>
    private static void RenderCoupon(RenderTreeBuilder builder, int sequence, CouponTemplateResponse template)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-coupon b-coupon--376x112 coupon-package__coupon");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "b-coupon__content");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "b-coupon__left");
        builder.AddAttribute(8, CssScope);
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "b-coupon__preferential");
        builder.AddAttribute(11, CssScope);
        builder.AddContent(12, template.PreferentialStr);
        builder.CloseElement();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "b-coupon__threshold");
        builder.AddAttribute(15, CssScope);
        builder.AddContent(16, template.CouponThreshold);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "b-coupon__right");
        builder.AddAttribute(19, CssScope);
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "b-coupon__name");
        builder.AddAttribute(22, CssScope);
        builder.AddContent(23, template.CouponTemplateName);
        builder.CloseElement();
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "b-coupon__type");
        builder.AddAttribute(26, CssScope);
        builder.AddContent(27, template.CouponTypeStr);
        builder.CloseElement();
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "b-coupon__expired");
        builder.AddAttribute(30, CssScope);
        builder.AddContent(31, template.TimeConfigModel.ValidityPeriodStr);
        builder.CloseElement();
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "b-coupon__count");
        builder.AddAttribute(34, CssScope);
        builder.AddContent(35, template.GiveCount);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }
}
