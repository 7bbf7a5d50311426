namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// Returned by closing the dialog; callers branch on Action, where 1 opens the table normally
    /// and 2 means a booking was seated.
    /// </summary>
    public class TableBookOrderConfirmDialogResult
    {
        /// <summary>
        /// 操作步骤
        /// 1: 正常开台
        /// 2: 预订开台，
        /// </summary>
        public int Action { get; set; }
    }
}
