using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// StatisticsType defaults to 1, the main package mode. Both id lists start empty, so they are
    /// not null unless the caller sets them to null.
    /// </summary>
    public class PackageStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计方式 1-套餐主单统计 2-套餐子单统计
        /// </summary>
        public int StatisticsType { get; set; } = 1;

        /// <summary>
        /// 菜品分类Ids
        /// </summary>
        public List<long> DishTypeIds { get; set; } = new List<long>();
        /// <summary>
        /// 菜品Ids
        /// </summary>
        public List<long> DishIds { get; set; } = new List<long>();
    }
}
