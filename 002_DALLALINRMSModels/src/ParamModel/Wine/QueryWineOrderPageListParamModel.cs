using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Wine
{
    /// <summary>
    /// 存酒单分页查询参数
    /// </summary>
    public class QueryWineOrderPageListParamModel : BaseListParamModel
    {
        /// <summary>
        /// 会员Id
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 最多返回条数（只取数量时传 1）
        /// </summary>
        public int Limit { get; set; }
    }
}
