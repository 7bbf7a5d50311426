/*
 * Filters print record summaries by material name and time range.
 */
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Expiry
{
    public class ExpiryMaterialPrintRecordSummaryParamModel : BaseListParamModel
    {
        public string MaterialName { get; set; }
        /// <summary>
        /// Nullable, but defaults to DateTime.MinValue, not null.
        /// </summary>
        public DateTime? BeginTime { get; set; } = DateTime.MinValue;
        public DateTime? EndTime { get; set; } = DateTime.MinValue;
    }
}
