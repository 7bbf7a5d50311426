/*
 * Carries the material, rule, print time and count for saving a print record.
 */
namespace DALLALIN.RMS.Models.ParamModel.Expiry
{
    public class ExpiryMaterailPrintRecordSaveParamModel
    {
        public long MaterialId { get; set; }
        public long RuleId { get; set; }
        public DateTime PrintTime { get; set; }
        public int PrintCount { get; set; }
    }
}
