/*
 * Confirmation dialog that moves the remaining balance of a deposit order into income. It shows
 * the customer, order number, deposit type and remaining amount from Detail, with cancel and
 * confirm buttons. Submit first checks the operator's permission. When the deposit is tied to a
 * consumption, that consumption must exist and have status 99 before the deposit service is
 * called. Once the permission check passes, the dialog closes with Yes on success, or with No on a
 * refusal or an exception, so the caller can tell whether the transfer happened.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services.Handover;

namespace DALLALIN.RMS.POS.Pages.Deposit;

/// <summary>
/// 订金结转弹窗
/// </summary>
public class DepositTransferDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 订金详情
    /// </summary>
    [Parameter]
    public DepositOrderDetailViewModel Detail { get; set; }

    /// <summary>
    /// Only forwards to the base Close; both the header close icon and the cancel button reach it.
    /// </summary>
    public override async Task Close()
    {
        await base.Close();
    }

    /// <summary>
    /// When permission is refused this returns without closing, so the dialog stays open.
    /// </summary>
    public override async Task Submit()
    {
        // 权限检查 - 订金结转权限
        if (!await RightVerifyPower(PosOperateType.DepositTransfer_12004))
            return;
            
        // The whole check-and-transfer sequence runs inside the loading wrapper. The try block
        // turns any exception from the consumption lookup, the handover query or the transfer into
        // a failure message and a No result.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            try
            {
                // A ConsumptionId of zero or less means there is no linked consumption, so these
                // checks are skipped and the transfer goes ahead directly.
                if (Detail.ConsumptionId > 0)
                {
                    var order = new OrderBusiness();
                    var consumption = order.GetConsumptionById(Detail.ConsumptionId);
                    if (consumption == null)
                    {
                        await AlertDialog.ShowInfoMessage("消费单不存在，无法执行转结");
                        await Close(DialogResult.No);
                        return;
                    }
                    // Any status other than 99 stops the transfer with a message; for example, a
                    // status of 1 closes the dialog with No and calls no service.
                    if (consumption.ConsumptionStatus != 99)
                    {
                        await AlertDialog.ShowInfoMessage("消费单未结账，无法执行转结");
                        await Close(DialogResult.No);
                        return;
                    }
                }

                var service = new DALLALIN.RMS.Business.Services.Booking.DepositService();
                // The full RemainAmount is transferred, which is the same figure shown as the
                // transferable amount. The business date comes from the shared data cache and the
                // handover id from HandoverService.
                var param = new DepositOrderTransferParamModel
                {
                    DepositOrderId = Detail.Id,
                    TransferAmount = Detail.RemainAmount,
                    BusinessDate = DALLALIN.RMS.Business.DataCache.Instance.CurrentBusinessDate,
                    HandoverId =await HandoverService.GetCurrentHandoverIdAsync()
                };

                await service.DepositOrderTransferAsync(param);
                // Reached only after the service call completes without throwing; the dialog then
                // closes with Yes.
                await AlertDialog.ShowInfoMessage("转结成功");
                await Close(DialogResult.Yes);
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowInfoMessage("转结失败");
                await Close(DialogResult.No);
            }
        });
    }

    /// <summary>
    /// Sequence numbers are fixed constants, as Blazor's render-tree diffing expects, so keep them
    /// unique and unchanged when adding elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal deposit-transfer-modal");
        builder.AddAttribute(2, "data-flag", "DepositTransferDialog");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddMarkupContent(5, "<div class=\"m-modal__title\">订金结转</div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__close-btn");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__body deposit-transfer-modal__body");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "body-layout");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "body-layout__header");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "customer-info");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "customer-info__name");
        // Null-conditional access falls back to an empty string when Detail or the name is
        // missing.
        builder.AddContent(20, Detail?.CustomerName ?? "");
        builder.CloseElement();
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "customer-info__phone");
        builder.AddContent(23, Detail?.CustomerPhone ?? "");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "body-layout__body");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "info");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "info__item");
        builder.AddMarkupContent(30, "<div class=\"info__label\">订单编号</div>");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "info__control");
        builder.OpenElement(33, "span");
        builder.AddAttribute(34, "class", "info__value");
        builder.AddContent(35, Detail.SerialNumber);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "info__item");
        builder.AddMarkupContent(38, "<div class=\"info__label\">订金类型</div>");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "info__control");
        builder.OpenElement(41, "span");
        builder.AddAttribute(42, "class", "info__value b-cn-money");
        // Shows the enum description of the deposit type through GetDescription rather than its
        // raw name.
        builder.AddContent(43, Detail.Type.GetDescription());
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "info__item");
        builder.AddMarkupContent(46, "<div class=\"info__label\">剩余可用订金</div>");
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "info__control");
        builder.OpenElement(49, "span");
        builder.AddAttribute(50, "class", "info__value b-cn-money");
        // F2 formats with two decimals, so 12.5 is shown as 12.50.
        builder.AddContent(51, Detail.RemainAmount.ToString("F2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "info__item");
        builder.AddMarkupContent(54, "<div class=\"info__label\">可结转金额</div>");
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "info__control");
        builder.OpenElement(57, "span");
        builder.AddAttribute(58, "class", "info__value b-cn-money");
        // Repeats the RemainAmount from the row above, because Submit transfers the whole
        // remaining balance.
        builder.AddContent(59, Detail?.RemainAmount.ToString("F2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(60, "<div class=\"tips\">结转到收入后，将无法用于消费抵扣或退款，请确认后操作！</div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "m-modal__footer");
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "m-modal__btns m-modal__btns--avg");
        builder.OpenElement(65, "button");
        builder.AddAttribute(66, "class", "m-modal__btn m-modal__btn--default");
        // Cancel calls Close with no result, unlike Submit, which closes with Yes or No.
        builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddMarkupContent(68, "取消");
        builder.CloseElement();
        builder.OpenElement(69, "button");
        builder.AddAttribute(70, "class", "m-modal__btn m-modal__btn--primary");
        // Confirm starts Submit, so the permission check runs again on every click.
        builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
        builder.AddMarkupContent(72, "确认结转");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
