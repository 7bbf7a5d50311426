/*
 * Result that pairs a local consumption id with its cloud consumption id.
 */
namespace DALLALIN.RMS.Models.ViewModels.SyncData.Upload
{
    /// <summary>
    /// 上传消费信息
    /// </summary>
    public class UploadConsumptionDataResultVModel
    {
        public long ConsumptionId { get; set; }
        public long CloudConsumptionId { get; set; }

    }
}
