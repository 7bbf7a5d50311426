/*
 * Dialog that opens a new handover with a reserve fee and a selected shift. Init records the
 * current user's name and takes the shift list from DataCache; when exactly one shift exists, it
 * is preselected. Confirm shows an error alert if no shift is selected. Otherwise it converts the
 * fee text to a decimal, calls OpenHandoverAsync and closes with Yes. Esc cannot close this
 * dialog, and focus is kept on the amount input after the first render and before keys are sent.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Handover;

/// <summary>
/// 开班弹窗
/// </summary>
public partial class OpenHandoverDialog : BaseDialog<DialogResult>
{
    private string openHandoverStaffName = string.Empty;
    private string reserveFeeStr = string.Empty;
    private int handoverType;
    private List<BiHandoverShiftInfo> handoverShiftInfos;
    private DallalinInput inputComp;

    private long selectedShiftId { get; set; }

    protected override bool AllowEscClose => false;

    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            openHandoverStaffName = ServiceContext.Current.User.UserName;
            // handoverType is fixed at 2, so the shift branch below always runs and confirm always
            // requires a selected shift.
            handoverType = 2;
            if (handoverType == 2)
            {
                handoverShiftInfos = DataCache.Instance.HandoverShifts;
                //如果全天只有一个班次，则默认选中该班次, 零时统一为开班时就关联班次
                if (handoverShiftInfos?.Count == 1)
                {
                    // With a count of 1, FirstOrDefault returns that single shift; a null list or
                    // any other count leaves selectedShiftId at 0.
                    SelectShift(handoverShiftInfos.FirstOrDefault().Id);
                }
            }
            await Task.CompletedTask;
        });
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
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

    private void SelectShift(long shiftId)
    {
        selectedShiftId = shiftId;
    }

    private void OnClear()
    {
        reserveFeeStr = string.Empty;
    }

    private async Task OnConfirmAsync()
    {
        //班次条件判断
        if (handoverType == 2 && selectedShiftId <= 0)
        {
            // selectedShiftId starts at 0, so this alert appears until a shift is picked, for
            // example when the cache held two or more shifts.
            await AlertDialog.ShowErrorMessage("请选择班次！");
            return;
        }
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            decimal pettyCash = TryConvertUtil.ToDecimal(reserveFeeStr);
            await new HandoverService().OpenHandoverAsync(pettyCash, selectedShiftId);
            await Close(DialogResult.Yes);
        });
    }
}
