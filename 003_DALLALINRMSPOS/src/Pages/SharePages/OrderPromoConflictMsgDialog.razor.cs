/*
 * Shows a confirmation modal that warns that applying the current promotion will cancel the listed
 * conflicting promotions. The markup is built by hand in BuildRenderTree rather than from a Razor
 * template. The heading is either the caller's TipTitle or a sentence built from the current
 * promotion's name. The caller tells the two choices apart by the result passed to Close: the
 * cancel button passes none and the confirm button passes DialogResult.Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class OrderPromoConflictMsgDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 冲突促销
    /// </summary>
    [Parameter]
    public List<string> ConflictPromos { get; set; }

    /// <summary>
    /// 指定需要操作的促销
    /// </summary>
    [Parameter]
    public PromotionCode CurrentPromoCode { get; set; }
    /// <summary>
    /// 自定义提示信息
    /// </summary>
    [Parameter]
    public string? TipTitle { get; set; }

    /// <summary>
    /// 当前标题
    /// </summary>
    private string GetPromoName()
    {
        // The name is looked up through ConsumptionLogic from CurrentPromoCode. It is only shown
        // when no custom TipTitle is given.
        return ConsumptionLogic.GetPromoName(CurrentPromoCode);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals tied to source position, not to output order. The
        // loop below therefore reuses 13–15 for every item, which Blazor's diffing accepts.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal msg-modal");
        builder.AddAttribute(2, "data-flag", "OrderPromoConflictMsgDialog");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__body msg-modal__body");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "msg-modal__title");
        // A non-empty TipTitle replaces the default text entirely. Otherwise the heading reads as
        // the promotion name followed by a fixed question asking whether to continue.
        if (!TipTitle.IsNullOrEmpty())
        {
            builder.AddContent(7, TipTitle);
        }
        else
        {
            builder.OpenElement(8, "div");
            builder.AddContent(9, GetPromoName());
            builder.AddContent(10, " 后将导致以下优惠失效，是否继续？ ");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "msg-modal__list");
        // A null or empty list leaves the list container rendered but empty. The dialog still asks
        // for confirmation in that case.
        if (!ConflictPromos.IsNullOrEmpty())
        {
            foreach (var promo in ConflictPromos)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "g-modal__item");
                builder.AddContent(15, promo);
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-modal__footer");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "m-modal__btns m-modal__btns--avg");

        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "m-modal__btn m-modal__btn--default");
        // Closing with no result counts as cancel, so the caller should only act on
        // DialogResult.Yes.
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddContent(23, "取消");
        builder.CloseElement();

        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "class", "m-modal__btn m-modal__btn--primary");
        // DialogResult.Yes is the only outcome this dialog produces that means the user accepts
        // losing the conflicting promotions.
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(DialogResult.Yes)));
        builder.AddContent(27, "确定");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
