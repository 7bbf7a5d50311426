/*
 * Upload parameters for one consumption: local and cloud ids, a version, and the serialized Data.
 */
namespace DALLALIN.RMS.Models.ViewModels.SyncData.Upload
{
    public class UploadConsumptionDataParamVModel
    {
        public long CloudConsumptionId { get; set; }
        public long ConsumptionId { get; set; }
        public int Version { get; set; }
        public string Data { get; set; }//序列化后base64
    }
}
