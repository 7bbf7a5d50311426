/*
 * Dialog that lets the user pick a notice text for a single item, either from preset reasons
 * loaded from the data cache or as typed custom text, and closes with that text in a
 * PrintItemKitNoticeParamVModel. Choosing a preset stores its id and clears any custom text, while
 * confirming custom text stores it and zeroes the id, so Submit reads whichever of the two was set
 * last.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 发送单品通知弹窗
    /// </summary>
    public partial class SendItemKitNoticeDialog : BaseDialog<PrintItemKitNoticeParamVModel>
    {
        private List<BiReasonInfo> remarkList = new();
        private string customRemark = "";
        private bool customerRemarkVisible;
        private DALLALIN.RMS.POS.Components.DallalinInput inputComp = null!;
        /// <summary>
        /// Set after each completed render and cleared by SetCustomRemark, which waits on it so
        /// that focus is requested only after the toggled input has been rendered.
        /// </summary>
        private bool isRender;

        private string lastCustomRemark = string.Empty;
        private long selectedId;

        [Parameter]
        public List<ShowOrderItemVModel> OrderItems { get; set; }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Only reasons with ReasonType 37 are offered as presets, and the list is read once
            // when the dialog initializes.
            remarkList = DataCache.Instance.Reasons.Where(t => t.ReasonType == 37).ToList();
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
            // Zeroing the id makes Submit use this custom text instead of an earlier preset
            // choice.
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
            lastCustomRemark = string.Empty;
            customerRemarkVisible = !customerRemarkVisible;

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
                // A positive id selects the preset's name, and an id not found in remarkList gives
                // null; a null or whitespace result shows the error below and leaves the dialog
                // open.
                var tempReason = selectedId > 0 ? remarkList.FirstOrDefault(t => t.ReasonId == selectedId)?.ReasonName : lastCustomRemark;
                if (tempReason.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("请选择通知内容");
                    return;
                }

                await Close(new PrintItemKitNoticeParamVModel
                {
                    Remark = tempReason
                });
            });
        }
    }
}
