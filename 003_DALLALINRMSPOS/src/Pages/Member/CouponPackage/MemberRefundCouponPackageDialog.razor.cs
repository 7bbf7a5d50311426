/*
 * Shows the refund confirmation dialog for a member's coupon-package purchase order. On
 * initialization the order detail is queried by OrderNo. If OrderNo is null or whitespace, or
 * BuyOrderInfo stays null, the body shows an empty-record message instead of the form. Submitting
 * checks refund permission and builds a RevokeCouponPackageParamModel from the loaded VoucherNo
 * and the typed reason. It sends that through BuyCouponPackageService and closes with
 * DialogResult.Yes only when InvokeInLoading reports true.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Models.ParamModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RMS.POS.Pages.Member.CouponPackage;

/// <summary>
/// POS会员购买券包单退款弹窗
/// </summary>
public class MemberRefundCouponPackageDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// A null or whitespace value skips the detail query entirely.
    /// </summary>
    [Parameter]
    public string OrderNo { get; set; }

    /// <summary>
    /// Null until the query returns a record. The render tree checks it to choose between the form
    /// and the empty message, and OnSubmit reads VoucherNo from it.
    /// </summary>
    private MemberBuyCouponPackageResponse BuyOrderInfo { get; set; }
    /// <summary>
    /// Stays null if the textarea is never changed, and is sent as-is in the refund request.
    /// </summary>
    private string Reason { get; set; }

    protected override async Task OnInitializedAsync()
    {
        if (!OrderNo.IsNullOrWhiteSpace())
        {
            // The boolean result is not checked here. If the query throws, BuyOrderInfo is never
            // assigned and the empty message renders.
            await InvokeInLoading(async () =>
            {
                BuyOrderInfo = await new MemberApi().QueryBuyCouponPackageDetail(OrderNo);
                return true;
            });
        }

        await base.OnInitializedAsync();
    }

    private async Task OnSubmit()
    {
        // Permission is checked before the request is built. On false the method returns and the
        // dialog stays open.
        if (!await RightVerifyPower(PosOperateType.退款))
        {
            return;
        }

        // BuyOrderInfo is non-null here because the submit button exists only in the BuyOrderInfo
        // != null branch. ReasonId is fixed at 0, and the reason travels as free text.
        var RefundRequest = new RevokeCouponPackageParamModel
        {
            VoucherNo = BuyOrderInfo.VoucherNo,
            Reason    = Reason,
            ReasonId  = 0
        };

        // The lambda reaches its true only after OrderRefundAsync finishes without throwing. Only
        // then is Close(DialogResult.Yes) called.
        if (await InvokeInLoading(async () =>
        {
            await new BuyCouponPackageService().OrderRefundAsync(RefundRequest);
            return true;
        }))
        {
            await Close(DialogResult.Yes);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal refund-modal");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "m-modal__header");
        builder.AddMarkupContent(4, "<div class=\"m-modal__title\">确认退款信息</div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "m-modal__close-btn");
        // Binds the base Close method group directly, so no Yes result is passed. The footer's
        // 暂不退款 button does the same.
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddMarkupContent(8, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        // The header renders in both cases. The body and footer, including the submit button,
        // exist only when order detail was loaded.
        if (BuyOrderInfo != null)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__body");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "refund-form");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "refund-form__item refund-form__item--align-center");
            builder.AddMarkupContent(16, "<div class=\"refund-form__label\">退款方式：</div>");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "refund-form__control");
            // A single, pre-activated item with no change callback, so it only shows that the
            // whole order is refunded.
            builder.OpenComponent<RadioList<string>>(19);
            builder.AddComponentParameter(20, "Class", "refund-form__bs-radio-list");
            builder.AddComponentParameter(21, "Items", new List<SelectedItem>
            {
                new SelectedItem { Text = "按整单退款", Value = "true", Active = true }
            });
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "refund-form__item refund-form__item--align-center");
            builder.AddMarkupContent(24, "<div class=\"refund-form__label\">退款金额：</div>");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "refund-form__control");
            builder.OpenElement(27, "span");
            builder.AddAttribute(28, "class", "refund-form__value");
            // Shows the order's PayAmount as returned; no amount is entered or computed in this
            // dialog.
            builder.AddContent(29, BuyOrderInfo.PayAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "refund-form__item");
            builder.AddMarkupContent(32, "<div class=\"refund-form__label\">使用情况：</div>");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "refund-form__control");
            builder.OpenElement(35, "span");
            builder.AddAttribute(36, "class", "refund-form__value");
            // All three counts are shown exactly as the response gives them, with none derived
            // from the others.
            builder.AddContent(37, $"赠送优惠券{BuyOrderInfo.TotalCouponCount}张，已消费{BuyOrderInfo.UsedCouponCount}张，券回收{BuyOrderInfo.UnusedNumCouponCount}张");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Static markup: the refund channel is always shown as cash.
            builder.AddMarkupContent(38, "<div class=\"refund-form__item\"><div class=\"refund-form__label\">退款方式：</div><div class=\"refund-form__control\"><span class=\"refund-form__value\">现金</span></div></div>");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "refund-form__item");
            builder.AddMarkupContent(41, "<div class=\"refund-form__label\">退款原因：</div>");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "refund-form__control");
            builder.OpenElement(44, "textarea");
            builder.AddAttribute(45, "class", "refund-form__textarea");
            builder.AddAttribute(46, "rows", "4");
            builder.AddAttribute(47, "placeholder", "请输入");
            // FormatValue renders Reason, and the onchange binder writes the textarea text back to
            // it when the browser fires change. SetUpdatesAttributeName marks value as the
            // attribute that event updates, which keeps the element and field in step.
            builder.AddAttribute(48, "value", BindConverter.FormatValue(Reason));
            builder.AddAttribute(49, "onchange", EventCallback.Factory.CreateBinder(this, value => Reason = value, Reason));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-modal__footer");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(54, "button");
            builder.AddAttribute(55, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddContent(57, "暂不退款");
            builder.CloseElement();
            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSubmit));
            builder.AddContent(61, "确认退款");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // Sequence 70 lies outside the numbers used by the form branch, so the two branches
            // never share a sequence number.
            builder.AddMarkupContent(70, "<div class=\"m-modal__body\"><div class=\"m-modal__empty\"><div class=\"m-modal__empty-text\">没有购买优惠券券包单记录信息</div></div></div>");
        }

        builder.CloseElement();
    }
}
