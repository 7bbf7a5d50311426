/*
 * Shows a dialog that closes a handover record, loaded by HandoverId when the component
 * initializes. The loaded PosHandoverInfo is kept in one field and shared by the handlers. The 修改
 * button saves an edited ReserveFee at once. The confirm button fills in the cash turned in,
 * refuses a record already marked closed, closes it through HandoverService and then returns
 * DialogResult.Yes. Both input boxes keep raw text in string fields bound through
 * Value/ValueChanged, and that text becomes a decimal only inside a button handler.
 */
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Handover;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalBusiness;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RMS.POS.Pages.Handover;

/// <summary>
/// 暗交班
/// </summary>
public class CovertlyHandoverDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Read only in OnInitializedAsync, which Blazor runs once, so changing it later does not
    /// reload the record.
    /// </summary>
    [Microsoft.AspNetCore.Components.Parameter]
    public long HandoverId { get; set; }

    /// <summary>
    /// Filled from the loaded ReserveFee and parsed back only by OnModifyReserveFee. An edit that
    /// is never saved with 修改 never reaches handoverInfo.ReserveFee, so confirm uses the stored
    /// amount.
    /// </summary>
    private string reserveFee;

    /// <summary>
    /// Starts as an empty instance so the field is non-null before the load finishes. It is
    /// replaced by the fetched record and then changed in place by both save handlers.
    /// </summary>
    private PosHandoverInfo handoverInfo = new();

    private string RealTurnInCashFee = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            // reserveFee is set only after the record arrives, so the input shows the stored
            // reserve amount rather than staying null.
            handoverInfo = await new HandoverService().FindHandoverByIdAsync(HandoverId);
            reserveFee   = handoverInfo.ReserveFee.ToString("g0");
        });
        await base.OnInitializedAsync();
    }

    private async Task OnCancel()
    {
        await Close(DialogResult.No);
    }

    private Task OnModifyReserveFee()
    {
        return InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The parsed amount is written onto the shared record before the service call. A later
            // confirm then closes the handover with this saved value.
            handoverInfo.ReserveFee = reserveFee.ToDecimal();
            await new HandoverService().ModifyReserveFeeAsync(handoverInfo, handoverInfo.ReserveFee);
            await AlertDialog.ShowInfoMessage("修改备用金成功");
        });
    }

    private Task OnConfirmAsync()
    {
        return InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The result view is built from the record before the entered cash is copied onto it.
            // The flags passed are LocalData's current network state and a literal true.
            var resultViewByHandover = await new HandoverService().GetResultViewByHandoverAsync(handoverInfo, LocalData.IsNetOk, true);
            handoverInfo.RealTurnInCashFee = TryConvertUtil.ToDecimal(RealTurnInCashFee);
            // A record already marked closed (IsClose == 1) is refused by throwing
            // MessageException inside the loading wrapper. CloseHandoverAsync and the Yes result
            // are then never reached.
            if (handoverInfo.IsClose == 1)
            {
                throw new MessageException("已经交班!");
            }

            await new HandoverService().CloseHandoverAsync(handoverInfo, resultViewByHandover);
            // Yes is returned only after CloseHandoverAsync completes, and any exception above
            // leaves this line unreached.
            await Close(DialogResult.Yes);
        });
    }

    private async Task OnOpenCashBox()
    {
        // When RightVerifyPower returns false for the open-cash-box operation, nothing is sent to
        // the printer.
        if (!await RightVerifyPower(PosOperateType.打开钱箱))
        {
            return;
        }

        await LocalBusiness.Print.OpenCashBox();
        await AlertDialog.ShowInfoMessage("已发送打印指令！");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, as Blazor's diffing needs. Numbers 9 and 44–49 are
        // unused, and any new frame needs a number not already taken here.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal handover-modal");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "m-modal__header");
        builder.AddMarkupContent(4, "<div class=\"m-modal__title\">暗交班</div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "handover-modal__link");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenCashBox));
        builder.AddContent(8, "打开钱箱 >");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__body");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "m-modal-form handover-modal__form");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal-form__item");
        builder.AddMarkupContent(16, "<div class=\"m-modal-form__label\">备用现金</div>");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "m-modal-form__control");
        builder.OpenComponent<DallalinInput>(19);
        builder.AddComponentParameter(20, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-right m-modal-form__dallalin-stepper--input");
        builder.AddComponentParameter(21, "InputType", DallalinInput.DallalinInputType.Decimal);
        builder.AddComponentParameter(22, "Min", "0");
        builder.AddComponentParameter(23, "KeyBoardType", KeyBoardType.数字);
        builder.AddComponentParameter(24, "Value", reserveFee);
        // Writes the typed text straight back into reserveFee, so the next render passes the same
        // text as Value. Nothing is parsed at this point.
        builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => reserveFee = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "m-modal-form__suffix");
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "m-modal-form__suffix-btn");
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnModifyReserveFee));
        builder.AddContent(31, "修改");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "m-modal-form__item");
        builder.AddMarkupContent(34, "<div class=\"m-modal-form__label\">请输入上缴现金(元)</div>");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "m-modal-form__control");
        builder.OpenComponent<DallalinInput>(37);
        builder.AddComponentParameter(38, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-right m-modal-form__dallalin-stepper--input");
        builder.AddComponentParameter(39, "InputType", DallalinInput.DallalinInputType.Decimal);
        builder.AddComponentParameter(40, "Min", "0");
        builder.AddComponentParameter(41, "KeyBoardType", KeyBoardType.数字);
        builder.AddComponentParameter(42, "Value", RealTurnInCashFee);
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => RealTurnInCashFee = value));
        builder.CloseComponent();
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
        // Cancel returns DialogResult.No and makes no service call.
        builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddContent(57, "取消交班");
        builder.CloseElement();
        builder.OpenElement(58, "button");
        builder.AddAttribute(59, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirmAsync));
        builder.AddContent(61, "确定交班");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
