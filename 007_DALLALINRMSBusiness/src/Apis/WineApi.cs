/*
 * Declares WineApi with the shared "wine" Area and its read calls: order detail, storage records,
 * labels and a member's paged orders. The storage partial file reuses Area, so changing it moves
 * both sets of calls.
 */
using DALLALIN.RMS.Models.ParamModel.Wine;
using DALLALIN.RMS.Models.ViewModels.Wine;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 存酒接口（云端）
    /// </summary>
    public partial class WineApi : BaseApi
    {
        private const string Area = "wine";

        /// <summary>
        /// 存酒单详情（酒品与存取记录）
        /// </summary>
        public async Task<WineOrderDetailResponseModel> GetOrderDetailAsync(long id)
        {
            // Only the id is posted, wrapped as { id }.
            return await PostAsync<WineOrderDetailResponseModel>($"{Area}/GetOrderDetail", new { id });
        }

        /// <summary>
        /// 存取酒记录分页与各操作类型数量
        /// </summary>
        public async Task<WineOrderRecordListSummaryResponseModel> GetOrderRecordsAsync(WineOrderRecordListParamModel param)
        {
            // Returns one page of records together with counts per operation type.
            return await PostAsync<WineOrderRecordListSummaryResponseModel>($"{Area}/GetOrderRecords", param);
        }

        /// <summary>
        /// 存酒标签（过期标签、酒柜位置）
        /// </summary>
        public async Task<WineLabResponseModel> GetWinLabAsync(WineLabParamModel param)
        {
            // One call returns both expiry labels and cabinet locations.
            return await PostAsync<WineLabResponseModel>($"{Area}/GetWinLab", param);
        }

        /// <summary>
        /// 会员的存酒单（分页，含总数）
        /// </summary>
        public async Task<WineOrderPageListResponseModel> QueryWineOrders(QueryWineOrderPageListParamModel param)
        {
            // Member orders use the same page model as GetOrderList, including the total count.
            return await PostAsync<WineOrderPageListResponseModel>($"{Area}/QueryWineOrders", param);
        }
    }
}
