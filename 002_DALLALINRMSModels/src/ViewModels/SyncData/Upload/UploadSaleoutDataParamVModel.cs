/*
 * Sale-out sync parameters holding two string payloads: the sale-out log data and the sale-out
 * data.
 */
namespace DALLALIN.RMS.Models.ViewModels.SyncData.Upload
{
    /// <summary>
    /// 同步菜品沽清变动
    /// </summary>
    public class UploadSaleoutDataParamVModel
    {
        public string SaleoutLogData { get; set; }
        public string SaleoutData { get; set; }
    }
}
