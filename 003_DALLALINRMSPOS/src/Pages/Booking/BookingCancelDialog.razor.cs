/*
 * Lets the user cancel a booking with a reason. It loads the type-4 reasons from
 * DataCache.Instance.Reasons, and the user either picks one of them or types a custom reason, and
 * typing clears the picked one. OnConfirm sends the booking id, the reason and the SMS flag to
 * BookingService, writes an operation log, shows a message and closes with Yes. A non-blank custom
 * reason always takes priority over the selected one. To focus the custom input, SetCustomRemark
 * clears isRender and waits until OnAfterRenderAsync sets it again.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    /// <summary>
    /// 取消预订弹窗
    /// 数据初始化及数据操作逻辑处理
    /// </summary>
    public partial class BookingCancelDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 预订单主键
        /// </summary>
        [Parameter] public long BookingOrderId { get; set; }

        /// <summary>
        /// 选中的预定义原因名称
        /// 默认选中 "临时有事取消"
        /// </summary>
        private string SelectedReason { get; set; } = "临时有事取消";

        /// <summary>
        /// 自定义原因文本
        /// </summary>
        private string CustomReason { get; set; } = "";

        /// <summary>
        /// 是否发送退订短信
        /// 对应 Switch 组件绑定
        /// </summary>
        private bool IsSendMsg { get; set; } = true;

        /// <summary>
        /// 原因列表 (从 BiReason 表加载)
        /// </summary>
        private List<BiReasonInfo> reasons = new();

        /// <summary>
        /// 判断是否渲染并获取焦点过
        /// </summary>
        private bool isRender = false;

        /// <summary>
        /// 是否显示自定义原因输入区域
        /// </summary>
        private bool customerRemarkVisible = false;

        /// <summary>
        /// 虚拟键盘输入框组件引用
        /// </summary>
        private DallalinInput? inputComp;

        /// <summary>
        /// 页面初始化时加载原因列表
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // 从 BiReason 表加载退订原因列表 (ReasonType = 4)
            this.reasons = DataCache.Instance.Reasons
                .Where(r => r.ReasonType == 4)
                .ToList();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 组件渲染后初始化状态
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Set after every render, so SetCustomRemark can clear it and then wait for it as a
            // sign that the newly shown input box has rendered.
            isRender = true;
        }

        /// <summary>
        /// 选择预定义原因
        /// 点击原因列表项时更新选中的原因，并清空自定义原因
        /// </summary>
        private void SelectReason(string reasonName)
        {
            SelectedReason = reasonName;
            // CustomReason is cleared only when the name matches a loaded reason; otherwise any
            // non-blank custom text stays and still wins in OnConfirm.
            if (reasons.Any(r => r.ReasonName == reasonName))
            {
                CustomReason = "";
            }
            // The custom input area is hidden whatever name was passed in.
            customerRemarkVisible = false;
        }

        /// <summary>
        /// 自定义原因input输入时更新变量
        /// 用户开始输入自定义原因时，清空选中的预定义原因
        /// </summary>
        private void OnCustomReasonInput(ChangeEventArgs e)
        {
            // A null input value becomes an empty string, so the later blank checks never see
            // null.
            this.CustomReason = e.Value?.ToString() ?? "";
            if (!string.IsNullOrWhiteSpace(this.CustomReason))
            {
                // Only non-blank text clears the selection, so typing and then deleting everything
                // leaves both values empty, and OnConfirm then shows the empty-reason error.
                SelectedReason = "";
            }
        }

        /// <summary>
        /// 自定义原因确认按钮点击处理
        /// 确认自定义输入的原因并隐藏输入框
        /// </summary>
        private Task OnCustomRemarkOk()
        {
            return base.Invoke(async () =>
            {
                // 如果输入内容为空则直接返回
                if (string.IsNullOrWhiteSpace(CustomReason))
                    return;

                // 判断是否相同原因
                if (this.reasons.Any(t => t.ReasonName.Equals(this.CustomReason)))
                {
                    // The match is an exact, case-sensitive comparison against the loaded reason
                    // names, so a custom reason cannot duplicate a listed one.
                    await AlertDialog.ShowErrorMessage("存在相同原因，请修改后重试");
                    return;
                }

                // 如果原因不为空则隐藏输入框
                if (!CustomReason.IsNullOrWhiteSpace())
                {
                    customerRemarkVisible = false;
                    SelectedReason = ""; // 清空预定义选择，使用自定义原因
                }
            });
        }

        /// <summary>
        /// 显示自定义原因输入区域
        /// 显示原因输入框并使其获取焦点
        /// </summary>
        private async Task SetCustomRemark()
        {
            customerRemarkVisible = true;
            // Cleared before StateHasChanged so that WaitIf waits for the render that shows the
            // input, not for an earlier one.
            isRender = false;
            StateHasChanged();
            // 等待渲染完成, 最多等3秒
            await WaitIf(() => isRender, 3);
            // If the 3-second wait runs out before the render, inputComp may still be unbound, and
            // then no focus is set.
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        }
        /// <summary>
        /// 确认取消预订按钮点击
        /// 确定取消预订，调用后端取消接口并关闭弹窗
        /// </summary>
        private async Task OnConfirm()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // 获取最终使用的原因文本: 优先使用自定义原因
                var finalReason = !string.IsNullOrWhiteSpace(CustomReason) ? CustomReason : SelectedReason;
                // 检查原因是否为空
                if (finalReason.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("退订原因不能为空！");
                    return;
                }
                // 调用后端取消预订接口
                var bookingService = new BookingService();
                // Example: CustomReason holding only spaces and SelectedReason set to a listed
                // reason gives finalReason equal to that listed reason.
                var model = new BookingOrderCancelParamModel
                {
                    BookingOrderId = BookingOrderId,
                    Reason = finalReason,
                    IsSendMsg = IsSendMsg
                };
                // Later steps run only after this await finishes, so an exception here skips the
                // log, the success message and the close.
                await bookingService.BookingOrderCancelAsync(model);
                // The log records the cancel action with an empty detail string.
                await BaseService.AddSystemOperationLog(LogOperationType.取消预订, "");
                await AlertDialog.ShowInfoMessage("取消成功");
                // 取消成功返回 OK 以便调用方刷新数据
                await Close(DialogResult.Yes);
            });
        }
    }
}
