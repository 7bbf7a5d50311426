/*
 * Reports the import status of mini program orders to "wct/UploadOrderImportStatus" and returns
 * the cloud's string reply unchanged.
 */
using DALLALIN.RMS.Models.ParamModel.Wct;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 小程序订单接口（云端）
    /// </summary>
    public class WctApi : BaseApi
    {
        /// <summary>
        /// 上报小程序订单的导入状态，返回云端的处理结果
        /// </summary>
        public async Task<string> UploadOrderImportStatus(UploadOrderImportStatusRequestModel param)
        {
            return await PostAsync<string>("wct/UploadOrderImportStatus", param);
        }
    }
}
