/*
 * Holds a reason's numeric id and its text together as one dialog result.
 */
namespace DALLALIN.RMS.POS.Pages.Order
{
    public class SelectReSettleReasonDialogResult
    {
        public long ReasonId { get; set; }
        public string ReasonText { get; set; }
    }
}
