/*
 * Filters batch print records by material name, time range and a time-type selector.
 */
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Expiry
{
    public class ExpiryMaterialBatchPrintRecordListParamModel : BaseListParamModel
    {
        public string MaterialName { get; set; }
        /// <summary>
        /// Both bounds default to DateTime.MinValue rather than staying unset.
        /// </summary>
        public DateTime BeginTime { get; set; } = DateTime.MinValue;
        public DateTime EndTime { get; set; } = DateTime.MinValue;
        public int SelectTimeType { get; set; }
    }
}
