/*
 * Adds the write and search calls to WineApi, reusing its "wine" Area constant: storing and taking
 * out wine, searching orders, and adding cabinet locations and expiry labels.
 */
using DALLALIN.RMS.Models.ViewModels.Wine;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 存酒接口（云端）：存酒、取酒、存酒单搜索、酒柜位置与过期标签的新增
    /// </summary>
    public partial class WineApi
    {
        /// <summary>
        /// 存酒（新建存酒单）
        /// </summary>
        public async Task<WinSaveResponseModel> WineSave(WineSaveParamModel param)
        {
            // Creates a storage order; take-out below returns the same response type.
            return await PostAsync<WinSaveResponseModel>($"{Area}/WineSave", param);
        }

        /// <summary>
        /// 取酒（从存酒单取出酒品），返回存酒单取出后的状态
        /// </summary>
        public async Task<WinSaveResponseModel> WineTakeOut(WineTakeOutParamModel param)
        {
            // The reply reflects the order after the removal.
            return await PostAsync<WinSaveResponseModel>($"{Area}/WineTakeOut", param);
        }

        /// <summary>
        /// 按关键字（客户姓名、手机号、存酒单号）搜索门店的存酒单
        /// </summary>
        public async Task<WineOrderPageListResponseModel> GetOrderList(WineOrderListParamModel param, long shopId, long userId)
        {
            // Only the five listed fields plus shopId and userId are sent, as an anonymous object
            // whose property names become the JSON names; any other property of the parameter
            // model is not posted.
            return await PostAsync<WineOrderPageListResponseModel>($"{Area}/GetOrderList", new
            {
                param.SearchKeyWord,
                param.MemberId,
                param.Status,
                param.PageNum,
                param.PageSize,
                ShopId = shopId,
                UserId = userId
            });
        }

        /// <summary>
        /// 新增酒柜位置
        /// </summary>
        public async Task<WineLocationParamModel> SaveLocation(WineLocationParamModel param)
        {
            // Returns the same model type it received, as saved.
            return await PostAsync<WineLocationParamModel>($"{Area}/SaveLocation", param);
        }

        /// <summary>
        /// 新增过期标签（天数）
        /// </summary>
        public async Task<WineExpiredLabParamModel> SaveExpiredLab(WineExpiredLabParamModel param)
        {
            // Likewise returns the saved expiry label, a day count.
            return await PostAsync<WineExpiredLabParamModel>($"{Area}/SaveExpiredLab", param);
        }
    }
}
