/*
 * Asks for confirmation before refunding an equity card purchase identified by OrderNo. When
 * OrderNo is non-blank, initialization looks up the purchase record. BuildRenderTree then shows
 * either the refund prompt with cancel and refund buttons, or a no-record message with a single
 * close button. OnSubmit checks the operator's permission and sends the purchase's voucher number
 * to the refund service. It closes with DialogResult.Yes only when the loading wrapper reports
 * true; the other buttons call Close() with no argument.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.POS.Pages.Member.EquitiesCard;

public class MemberRefundEquitiesCardDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    private const string CssScope = "b-iipp40xgjg";

    /// <summary>
    /// 购买订单编号
    /// </summary>
    [Parameter]
    public string OrderNo { get; set; }

    /// <summary>
    /// Stays null when OrderNo is blank or nothing was loaded. Whether it is null alone decides
    /// which header and which buttons render.
    /// </summary>
    private MemberBuyEquitiesCardResponse BuyOrderInfo { get; set; }

    protected override async Task OnInitializedAsync()
    {
        if(!OrderNo.IsNullOrWhiteSpace())
        {
            await InvokeInLoading(async () =>
            {
                BuyOrderInfo = await new MemberApi().QueryBuyEquitiesCard(OrderNo);

                return true;
            });
        }

        await base.OnInitializedAsync();
    }

    private async Task OnSubmit()
    {
        // The permission is checked before anything is sent. On a false result the method returns
        // and the dialog stays open.
        if(!await RightVerifyPower(PosOperateType.MemberRevokeEquitiesCard)) return;

        // BuyOrderInfo is read without a null check. This holds because the refund button that
        // calls this method is rendered only when BuyOrderInfo is not null.
        RevokeEquitiesCardParamModel RefundRequest = new()
        {
            VoucherNo = BuyOrderInfo.VoucherNo
        };

        var result = await InvokeInLoading(async () =>
        {
            await new BuyEquitiesCardService().OrderRefundAsync(RefundRequest);
            return true;
        });

        // Only a true result closes the dialog as Yes, which lets the caller tell a completed
        // refund from a cancel; otherwise the dialog stays open.
        if (result)
        {
            await Close(BootstrapBlazor.Components.DialogResult.Yes);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Computed once so the header and footer branches agree. Each branch has its own sequence
        // numbers: 3 versus 4 and 5, and 12 and 13 versus 14.
        var hasOrder = BuyOrderInfo != null;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal m-modal--confirm");
        builder.AddAttribute(2, CssScope);

        if (hasOrder)
        {
            builder.AddMarkupContent(3, $"<div class=\"m-modal__header\" {CssScope}><div class=\"m-modal__title\" {CssScope}>是否确定退款，退款后将收回未使用的权益</div></div>");
        }
        else
        {
            builder.AddMarkupContent(4, $"<div class=\"m-modal__header\" {CssScope}><div class=\"m-modal__title\" {CssScope}>没有购买权益卡单记录信息</div></div>");
            builder.AddMarkupContent(5, $"<div class=\"m-modal__body\" {CssScope}><div class=\"m-modal__empty\" {CssScope}><div class=\"m-modal__empty-text\" {CssScope}>没有购买权益卡单记录信息</div></div></div>");
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__footer");
        builder.AddAttribute(8, CssScope);
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(11, CssScope);

        if (hasOrder)
        {
            RenderButton(builder, 12, "m-modal__btn m-modal__btn--default", "取消", () => Close());
            RenderButton(builder, 13, "m-modal__btn m-modal__btn--primary", "退款", OnSubmit);
        }
        else
        {
            RenderButton(builder, 14, "m-modal__btn m-modal__btn--default", "关闭", () => Close());
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// An instance method, because EventCallback.Factory.Create takes this component as the
    /// receiver that Blazor re-renders after the handler runs. The region restarts inner sequences
    /// at 0, so several buttons can share this helper.
    /// </summary>
    private void RenderButton(RenderTreeBuilder builder, int sequence, string cssClass, string text, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(3, CssScope);
        builder.AddContent(4, text);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
