/*
 * One log entry for a reserve fee operation: who performed it, the opening handover's operator,
 * what was done and when.
 */
namespace DALLALIN.RMS.Models.ViewModels.Handover
{
    public class ReserveFeeLogViewModel
    {
        public long OperatorId { get; set; }
        public string OperatorName { get; set; }
        public string OpenHandoverOperatorName { get; set; }
        public string OperationContent { get; set; }
        public DateTime OperationTime { get; set; }
    }
}
