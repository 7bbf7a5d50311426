namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    /// <summary>
    /// 存酒单分页查询结果；TotalCount 为空表示云端未返回总数
    /// </summary>
    public class WineOrderPageListResponseModel
    {
        /// <summary>
        /// 本页存酒单
        /// </summary>
        public List<WineOrderListResponseModel> Items { get; set; } = new List<WineOrderListResponseModel>();

        /// <summary>
        /// 总数
        /// </summary>
        public int? TotalCount { get; set; }
    }
}
