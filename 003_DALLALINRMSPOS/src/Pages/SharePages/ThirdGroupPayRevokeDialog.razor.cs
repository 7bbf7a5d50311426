/*
 * Lets the operator choose which group-buying coupon verifications of one payment to revoke, and
 * returns them to the caller. On init it takes the Details of the first Use-type trade record in
 * Pay.Pay.BizExtraInfo and drops any whose VerifyRecordDetailId already appears in a Cancel-type
 * record, leaving couponCodes. The render tree draws a select-all checkbox and one checkbox per
 * remaining code, and both update selectCodes. Submit closes with selectCodes as RevokeCodes; the
 * close icon and 取消 button close with no result.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class ThirdGroupPayRevokeDialog : BaseDialog<ThirdGroupPayRevokeDialogResult>
{
    /// <summary>
    /// 支付信息
    /// </summary>
    [Parameter]
    public ConsumptionPayVModel Pay { set; get; }

    /// <summary>
    /// Codes still open for revocation; filled once in OnInitializedAsync and only read afterwards,
    /// as the source of the checkboxes.
    /// </summary>
    private List<GroupCouponVerfityDetailVModel> couponCodes = [];

    /// <summary>
    /// Current choice, kept apart from couponCodes and matched by VerifyRecordDetailId; its count
    /// drives IsAllSelected and the submit button label.
    /// </summary>
    private List<GroupCouponVerfityDetailVModel> selectCodes = [];

    //是否全选
    private bool IsAllSelected => couponCodes.Count == selectCodes.Count;

    protected override async Task OnInitializedAsync()
    {
        // Only the first Use record supplies candidate details, and any later Use records are
        // ignored.
        var useTradeExtraInfo = Pay.Pay.BizExtraInfo.GroupCouponTradeExtraInfo.FirstOrDefault(t => t.BizType == (int)BizTypeEnum.Use);
        var details = useTradeExtraInfo.Details;
        // Cancel records may be several, so their details are flattened into one lazy sequence of
        // already-revoked entries. Example: Use details with ids 1, 2 and 3, plus a Cancel record
        // holding id 2, leave couponCodes as 1 and 3.
        var refundCouponDetails = Pay.Pay.BizExtraInfo.GroupCouponTradeExtraInfo.Where(t => t.BizType == (int)BizTypeEnum.Cancel)
                .SelectMany(t => t.Details);

        //过滤真正要撤销的
        couponCodes = details.Where(t => !refundCouponDetails.Any(r => r.VerifyRecordDetailId == t.VerifyRecordDetailId)).ToList();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// True replaces selectCodes with the DeepCloneByEmit result of the whole couponCodes list, and
    /// false empties it, so single picks made earlier are discarded either way.
    /// </summary>
    private Task OnSelectAll(bool v)
    {
        if (v)
        {
            selectCodes = couponCodes.DeepCloneByEmit();
        }
        else
        {
            selectCodes.Clear();
        }

        // Redraws IsAllSelected, the per-code checkboxes and the button count from the new
        // selection.
        StateHasChanged();
        return Task.CompletedTask;
    }

    //选择或者取消详情选中
    private async Task OnSelectCode(GroupCouponVerfityDetailVModel verifyRecordDetail)
    {
        // Toggles one code: an entry with the same VerifyRecordDetailId is removed, otherwise the
        // DeepCloneByEmit result is added. Matching by id works whichever object instance
        // selectCodes holds.
        if (selectCodes.Any(t => t.VerifyRecordDetailId == verifyRecordDetail.VerifyRecordDetailId))
        {
            selectCodes.RemoveAll(t => t.VerifyRecordDetailId == verifyRecordDetail.VerifyRecordDetailId);
        }
        else
        {
            selectCodes.Add(verifyRecordDetail.DeepCloneByEmit());
        }

        StateHasChanged();
        await Task.CompletedTask;
    }

    public override async Task Submit()
    {
        // With nothing selected it returns without closing, so the dialog stays open and the
        // caller gets no result.
        if (selectCodes.IsNullOrEmpty())
        {
            return;
        }

        // The caller receives the selectCodes list itself as RevokeCodes.
        await Close(new ThirdGroupPayRevokeDialogResult { RevokeCodes = selectCodes });
    }

    /// <summary>
    /// Sequence numbers are fixed per source position for Blazor's diffing, and those inside the
    /// foreach repeat for each code, as is usual in loops.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal third-group-pay-modal");
        builder.AddAttribute(2, "data-flag", "ThirdGroupPayRevokeDialog");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddMarkupContent(5, "<div class=\"m-modal__title\">撤销团购券</div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__close-btn");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        // Without Pay only the header is drawn, so the dialog can still be closed.
        if (Pay != null)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__body third-group-pay-modal__body");
            // An empty couponCodes, for example when every Use detail has a Cancel match, shows
            // the no-data block instead of the checkboxes.
            if (!couponCodes.IsNullOrEmpty())
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "m-modal-choose");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "m-modal-choose__title");
                builder.AddContent(16, Pay.Pay.ThirdCouponExtraVm.CouponInfo.ThirdCouponItemName);
                builder.CloseElement();

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "m-modal-choose__content");

                builder.OpenComponent<Checkbox<bool>>(19);
                builder.AddAttribute(20, "class", "choose-all__bs-checkbox");
                // Example: with 3 codes and 3 selected this is checked; with 2 of 3 selected it is
                // unchecked.
                builder.AddAttribute(21, "Value", IsAllSelected);
                builder.AddAttribute(22, "OnValueChanged", new Func<bool, Task>(v => OnSelectAll(v)));
                builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(24, "<span class=\"choose-text\">全选</span>");
                }));
                builder.CloseComponent();

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "choose");
                foreach (var code in couponCodes)
                {
                    var selected = selectCodes.Any(t => t.VerifyRecordDetailId == code.VerifyRecordDetailId);
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "choose__item");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "choose__col");
                    builder.OpenElement(31, "label");
                    builder.AddAttribute(32, "class", "choose__label");

                    builder.OpenComponent<Checkbox<bool>>(33);
                    builder.AddAttribute(34, "class", "choose__bs-checkbox");
                    builder.AddAttribute(35, "Value", selected);
                    // The checkbox's new value is ignored, because OnSelectCode toggles by id and
                    // so presence in selectCodes decides the outcome.
                    builder.AddAttribute(36, "OnValueChanged", new Func<bool, Task>(_ => OnSelectCode(code)));
                    builder.CloseComponent();

                    builder.OpenElement(37, "span");
                    builder.AddAttribute(38, "class", "choose__title");
                    builder.AddContent(39, code.Code);
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(40, "<div class=\"m-empty\"><div class=\"m-empty__text\">暂无数据</div></div>");
            }
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-modal__footer third-group-pay-modal__footer");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-modal__btns");

            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(47, "style", "width: 40%");
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddContent(49, "取消");
            builder.CloseElement();

            builder.OpenElement(50, "button");
            // Example: with 2 codes selected the button reads 撤销2张券并退至客户平台账号, and at zero the
            // disabled class is added.
            builder.AddAttribute(51, "class", "m-modal__btn m-modal__btn--primary " + (selectCodes.Count == 0 ? "disabled" : ""));
            builder.AddAttribute(52, "style", "width: 60%;padding: 0;");
            builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            builder.AddContent(54, "撤销");
            builder.AddContent(55, selectCodes.Count);
            builder.AddContent(56, "张券并退至客户平台账号");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
