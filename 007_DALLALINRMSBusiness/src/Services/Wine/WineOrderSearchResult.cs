using DALLALIN.RMS.Models.ViewModels.Wine;

namespace DALLALIN.RMS.Business.Services.Wine
{
    /// <summary>
    /// 存酒单搜索结果：匹配的存酒单与总数
    /// </summary>
    public class WineOrderSearchResult
    {
        /// <summary>
        /// 匹配的存酒单
        /// </summary>
        public List<WineOrderListResponseModel> List { get; set; } = new List<WineOrderListResponseModel>();

        /// <summary>
        /// 总数（云端未返回总数时取本页条数）
        /// </summary>
        public int TotalCount { get; set; }
    }
}
