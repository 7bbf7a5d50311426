namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 菜品沽清统计入参
    /// </summary>
    public class DishSaleOutStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 菜品Ids
        /// </summary>
        public List<long> DishIds { get; set; }
        /// <summary>
        /// 菜品分类Ids
        /// </summary>
        public List<long> DishTypeIds { get; set; }
        /// <summary>
        /// 沽清方式 1-空库存沽清 2-数量沽清 3-估清 4-营销活动被投完沽清
        /// </summary>
        public List<int> SaleOutTypes { get; set; }
        /// <summary>
        /// 操作方式 1-手动沽清 2-自动沽清 3-自动开售 4-营销活动沽清
        /// </summary>
        public List<int> OperationTypes { get; set; }
    }
}
