/*
 * Collects a cancellation reason and the kitchen-bill print choice, then closes with a
 * CancelOrderParamVModel that also carries the authorising and current staff from LocalData. The
 * listed reasons are the cached ones of type 12. The user either picks one of them or types a
 * custom remark, and each choice clears the other.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public partial class TakeoutOrderCancelDialog: BaseDialog<CancelOrderParamVModel>
    {
        private List<BiReasonInfo> reasons = new List<BiReasonInfo>();
        private bool printKitBill;
        private BiReasonInfo selectedReason;
        private bool customerRemarkVisible = false;
        private string customRemark;

        /// <summary>
        /// Cleared before a forced re-render and set again in OnAfterRenderAsync, so
        /// SetCustomRemark can tell when that render has finished.
        /// </summary>
        private bool isRender;

        protected override async Task OnInitializedAsync()
        {
           await base.OnInitializedAsync();
            await Invoke(() =>
            {
                reasons = DataCache.Instance.Reasons.FindAll(t => t.ReasonType == 12).DeepCloneByEmit();
                return Task.CompletedTask;
            });
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            this.isRender = true;
        }

        private void OnSelectReason(BiReasonInfo reasonInfo)
        {
            // Picking a preset drops any custom text and hides the editor, so Submit falls back to
            // this reason's name.
            this.selectedReason = reasonInfo;
            customRemark = null;
            customerRemarkVisible = false;
        }

        private bool IsSelected(BiReasonInfo reason) => selectedReason?.Id == reason.Id;

        public override Task Submit()
        {
            return Invoke(async () =>
            {
                //判断是否有设置原因
                var d = customRemark ?? selectedReason?.ReasonName;
                // A non-null customRemark wins over the selected preset, even if it is only
                // whitespace, in which case the error is shown.
                if (d.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("作废理由不能为空！");
                    return;
                }
                // ReasonId is 0 when no preset is selected, for example after a custom remark was
                // confirmed.
                var reasonId = selectedReason?.ReasonId ?? 0;
                var cancelArg = new CancelOrderParamVModel
                {
                    AuthId = LocalData.AuthStaffId,
                    AuthName = LocalData.AuthStaffName,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    PrintKitBill = printKitBill,
                    ReasonId = reasonId,
                    ReasonName = d
                };
                await Close(cancelArg);
            });
        }

        private DallalinInput inputComp;
        /// <summary>
        /// 自定义原因文本框确认按钮事件(注：放在Invoke里处理)
        /// </summary>
        private Task OnCustomRemarkOk()
        {
            return Invoke(async () =>
            {
                if (string.IsNullOrWhiteSpace(customRemark))
                    return;

                // 检查是否重复
                var exists = reasons.Any(t => t.ReasonName.Equals(customRemark));

                // The duplicate test is an exact, case-sensitive match against the names of the
                // loaded reasons only.
                if (exists)
                {
                    await AlertDialog.ShowErrorMessage("存在相同原因，请修改后重试");
                    return;
                }

                if (!customRemark.IsNullOrWhiteSpace())
                {
                    // Clearing the preset leaves customRemark as the only reason Submit will use.
                    customerRemarkVisible = false;
                    selectedReason = null;
                }
            });
        }

        /// <summary>
        /// 自定义原因点击弹出输入键盘
        /// </summary>
        /// <returns></returns>
        private async Task SetCustomRemark()
        {
            customerRemarkVisible = true;
            isRender = false;
            StateHasChanged();
            // The input exists only once the editor is rendered, so focusing waits for
            // OnAfterRenderAsync to set isRender again.
            await WaitIf(() => isRender, 3);
            if (inputComp != null)
            {
                await inputComp?.FocusAsync();
            }
        }
    }
}
