/*
 * Dialog that collects a notice text for a whole order, either from preset reasons of ReasonType
 * 38 in the data cache or from custom text the user confirms, and closes with it in a
 * PrintOrderKitNoticeParamVModel. selectedId and lastCustomRemark act as a single choice:
 * SetRemark fills the id and blanks the text, and OnCustomRemarkOk fills the text and zeroes the
 * id.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 发送整单通知弹窗
    /// </summary>
    public partial class SendOrderKitNoticeDialog : BaseDialog<PrintOrderKitNoticeParamVModel>
    {
        private List<BiReasonInfo> remarkList = new();
        private string customRemark = "";
        private bool customerRemarkVisible;
        private DALLALIN.RMS.POS.Components.DallalinInput inputComp = null!;
        private bool isRender;

        private string lastCustomRemark = string.Empty;
        private long selectedId;

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            remarkList = DataCache.Instance.Reasons.Where(t => t.ReasonType == 38).ToList();
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            isRender = true;
        }

        private async Task OnCustomRemarkOk()
        {
            if (customRemark.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请输入自定义通知内容");
                return;
            }

            customerRemarkVisible = false;
            lastCustomRemark = customRemark;
            selectedId = 0;
        }

        private async Task SetRemark(BiReasonInfo reason)
        {
            selectedId = reason.ReasonId;
            lastCustomRemark = string.Empty;
            await Task.CompletedTask;
        }

        private async Task SetCustomRemark()
        {
            // Opening or closing the custom panel discards any confirmed custom text but keeps a
            // preset selection.
            lastCustomRemark = string.Empty;
            customerRemarkVisible = !customerRemarkVisible;

            // Clearing isRender before StateHasChanged lets WaitIf detect the next completed
            // render, after which the input can take focus; the null check covers the case where
            // no input has been bound.
            isRender = false;
            StateHasChanged();
            await WaitIf(() => isRender, 3);
            if (inputComp != null)
                await inputComp.FocusAsync();
        }

        /// <inheritdoc />
        public override Task Submit()
        {
            return Invoke(async () =>
            {
                // With selectedId 0 the confirmed custom text is used, and with a positive id that
                // reason's ReasonName is used; a missing match yields null, which the check below
                // rejects.
                var tempReason = selectedId > 0 ? remarkList.FirstOrDefault(t => t.ReasonId == selectedId)?.ReasonName : lastCustomRemark;
                if (tempReason.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("请选择通知内容");
                    return;
                }

                await Close(new PrintOrderKitNoticeParamVModel
                {
                    Remark = tempReason
                });
            });
        }
    }
}
