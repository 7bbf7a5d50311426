using DALLALIN.RMS.Models.Enums.Wct;

namespace DALLALIN.RMS.Models.ParamModel.Wct
{
    /// <summary>
    /// 上传订单导入处理状态请求模型
    /// </summary>
    public class UploadOrderImportStatusRequestModel
    {
        /// <summary>
        ///  主键Id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 处理状态 1-成功 2-失败
        /// </summary>
        public WctOrderImportStatus Status { get; set; }
        /// <summary>
        /// 失败原因
        /// </summary>
        public string? ErrorMsg { get; set; }
        /// <summary>
        /// 导入日志ID
        /// </summary>
        public long ImportLogId { get; set; }
        /// <summary>
        /// 消费单ID
        /// </summary>
        public long ConsumptionId { get; set; }
    }
}
