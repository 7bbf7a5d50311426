/*
 * Lets the user cancel an order by picking one of the cached reasons with type 15, or by typing a
 * custom reason, and by choosing whether to print the kitchen bill. The dialog then closes with a
 * CancelOrderParamVModel. A confirmed custom remark takes priority over a listed reason, and
 * confirming it clears the listed selection, so the result carries reason id 0. Opening the custom
 * input resets a render flag that OnAfterRenderAsync sets again, which lets the focus step wait
 * until the input has actually been drawn.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 订单作废弹窗：原因选择（含自定义原因）+ 打印后厨单开关
    /// </summary>
    public partial class CancelOrderDialog : BaseDialog<CancelOrderParamVModel>
    {
        #region 变量
        private List<BiReasonInfo> reasons = new List<BiReasonInfo>();
        private bool printKitBill = false;
        private BiReasonInfo selectedReason = null;
        private bool customerRemarkVisible = false;
        private string customRemark = null;
        /// <summary>
        /// Set true after every render. SetCustomRemark resets it so it can tell when a fresh
        /// render has happened.
        /// </summary>
        private bool isRender = false;
        private DallalinInput inputComp;
        #endregion

        #region 初始化
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await Invoke(() =>
            {
                //点击过快时会出现在列表中没有找到原因的情况，所以这里使用深拷贝
                reasons = DataCache.Instance.Reasons.FindAll(t => t.ReasonType == 15)
                    .DeepCloneByEmit();
                return Task.CompletedTask;
            });
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Runs on every render, not only the first, because SetCustomRemark waits for the next
            // render after its StateHasChanged.
            isRender = true;
        }

        private void OnSelectReason(BiReasonInfo reasonInfo)
        {
            selectedReason = reasonInfo;
            // Picking a listed reason hides the custom input and clears customRemark, so the
            // picked reason is what Submit sends.
            customerRemarkVisible = false;
            customRemark = null;
        }

        /// <summary>
        /// Compares by Id rather than by reference, so a null selection matches nothing.
        /// </summary>
        private bool IsSelected(BiReasonInfo reason) => selectedReason?.Id == reason.Id;
        #endregion

        #region 发布成功事件
        public override Task Submit()
        {
            return Invoke(async () =>
            {
                // A custom remark wins over a listed reason. For example, with "X" selected and
                // "Y" typed and confirmed, the name sent is "Y".
                var reasonName = customRemark ?? selectedReason?.ReasonName;
                if (reasonName.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("作废理由不能为空！");
                    return;
                }

                // Falls back to 0 when no listed reason is selected, which is the case after a
                // custom remark is confirmed.
                var reasonId = selectedReason?.ReasonId ?? 0;
                //发送作废逻辑的参数对象
                var vm = new CancelOrderParamVModel
                {
                    AuthId = LocalData.AuthStaffId,
                    AuthName = LocalData.AuthStaffName,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    PrintKitBill = printKitBill,
                    ReasonId = reasonId,
                    ReasonName = reasonName
                };

                await Close(vm);
            });
        }
        #endregion

        #region 自定义原因
        private Task OnCustomRemarkOk()
        {
            return Invoke(async () =>
            {
                if (string.IsNullOrWhiteSpace(customRemark))
                    return;

                // Exact, case-sensitive comparison with the listed reason names. On a match the
                // input stays open so the text can be edited.
                var isExistSameReason = reasons.Any(t => t.ReasonName.Equals(customRemark));
                if (isExistSameReason)
                {
                    await AlertDialog.ShowErrorMessage("存在相同原因，请修改后重试");
                    return;
                }

                if (!customRemark.IsNullOrWhiteSpace())
                {
                    // Hides the input and drops the listed selection, so Submit sends the custom
                    // text with reason id 0.
                    customerRemarkVisible = false;
                    selectedReason = null;
                }
            });
        }

        private async Task SetCustomRemark()
        {
            customerRemarkVisible = true;
            // Cleared before StateHasChanged so the wait below ends only after the render that
            // shows the input and binds inputComp.
            isRender = false;
            StateHasChanged();

            await WaitIf(() => isRender, 3);

            // inputComp can still be null if the wait finished without a render, so focusing is
            // skipped in that case.
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        }
        #endregion
    }
}
