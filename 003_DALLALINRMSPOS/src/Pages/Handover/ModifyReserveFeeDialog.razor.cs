/*
 * Dialog for changing the reserve fee of an existing handover. On init it loads the handover by
 * HandoverId, then shows that handover's current fee and the signed-in user's name. On confirm it
 * converts the edited text to a decimal, saves it through HandoverService and closes with Yes.
 * After the first render, and before each key is sent, it puts focus back on the amount input so
 * typed keys land there.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Handover;

/// <summary>
/// 修改备用金弹窗
/// </summary>
public partial class ModifyReserveFeeDialog : BaseDialog<DialogResult>
{
    [Parameter]
    public long HandoverId { get; set; }

    private PosHandoverInfo handoverInfo;
    private string reserveFeeStr;
    private string staffName;
    private DallalinInput inputComp;

    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            handoverInfo = await new HandoverService().FindHandoverByIdAsync(HandoverId);
            reserveFeeStr = handoverInfo.ReserveFee.ToStr();
            staffName = ServiceContext.Current.User.UserName;
        });
        await base.OnInitializedAsync();
    }

    private async Task OnConfirmAsync()
    {
        //修改备用金
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            decimal pettyCash = TryConvertUtil.ToDecimal(reserveFeeStr);
            await new HandoverService().ModifyReserveFeeAsync(handoverInfo, pettyCash);
            // Close is reached only after the save completes, so if ModifyReserveFeeAsync throws,
            // the dialog stays open.
            await Close(DialogResult.Yes);
        });
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Waits briefly after the first render before focusing, and skips focusing if the
            // input reference has not been bound.
            await Task.Delay(100);
            //金额输入框获取焦点
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        }
    }

    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            //金额输入框获取焦点
            var isTextFocused = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isTextFocused)
            {
                await inputComp.FocusAsync();
            }
        });
    }
}
