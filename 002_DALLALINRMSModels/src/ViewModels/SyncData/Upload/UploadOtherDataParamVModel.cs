/*
 * Upload parameters for handover, day-settlement, take-number and configuration data, each carried
 * as a string payload.
 */
namespace DALLALIN.RMS.Models.ViewModels.SyncData.Upload
{
    public class UploadOtherDataParamVModel
    {
        public string HandoverData { get; set; }
        public string DaySettlementData { get; set; }
        public string TakeNumberData { get; set; }
        public string ConfigsData { get; set; }
    }
}
