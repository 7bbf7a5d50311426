namespace DALLALIN.RMS.POS.Pages.Snack
{
    /// <summary>
    /// 快餐获取退押金弹窗结果
    /// </summary>
    public class SnackPrepareRefundDialogResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; } = false;
    }
}
