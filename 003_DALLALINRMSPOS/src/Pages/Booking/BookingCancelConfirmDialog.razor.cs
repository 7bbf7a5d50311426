using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    /// <summary>
    /// 取消预订确认弹窗
    /// 收取订金后取消时弹出此弹窗，让用户选择直接取消或先退订金
    /// </summary>
    public partial class BookingCancelConfirmDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 直接取消预订按钮点击事件
        /// 关闭此确认弹窗，返回 BookingCancelDialog 不退订金直接取消
        /// </summary>
        public async Task OnDirectCancel()
        {
            // Yes tells the cancel dialog to go ahead without a refund; callers tell the two
            // outcomes apart only by this result value.
            await Close(DialogResult.Yes);
        }

        /// <summary>
        /// 前往退订金按钮点击事件
        /// 关闭此确认弹窗，返回 BookingCancelDialog 进入退订金流程
        /// </summary>
        public async Task OnGoToRefund()
        {
            // No, not Yes, signals the refund path, so the caller must check for it before
            // treating the close as a plain cancel.
            await Close(DialogResult.No);
        }
    }
}
