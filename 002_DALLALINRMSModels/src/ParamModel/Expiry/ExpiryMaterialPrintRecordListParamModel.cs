/*
 * Filters print records by material name, material type ids, status lists and a time range,
 * extending BaseListParamModel.
 */
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Expiry
{
    public class ExpiryMaterialPrintRecordListParamModel : BaseListParamModel
    {
        public string MaterialName { get; set; }
        public List<long> MaterialTypeIds { get; set; }
        public List<int> Statues { get; set; }
        public List<int> ExpiredStatues { get; set; }
        /// <summary>
        /// Nullable, yet defaults to DateTime.MinValue, so null appears only if a caller assigns
        /// it.
        /// </summary>
        public DateTime? BeginTime { get; set; } = DateTime.MinValue;
        public DateTime? EndTime { get; set; } = DateTime.MinValue;
    }
}
