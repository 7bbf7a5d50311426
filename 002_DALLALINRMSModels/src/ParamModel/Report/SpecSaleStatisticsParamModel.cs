namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// StatisticsType groups by combination or by spec name. SaleType has no initializer, so a
    /// request that leaves it out gets 0, not 1.
    /// </summary>
    public class SpecSaleStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计方式 1-按组合 2-按规格名称
        /// </summary>
        public int StatisticsType { get; set; }
        /// <summary>
        /// 销量统计方式 1-按数量 2-按金额
        /// </summary>
        public int SaleType { get; set; }
        /// <summary>
        /// 菜品Ids
        /// </summary>
        public List<long> DishIds { get; set; }
        /// <summary>
        /// 菜品分类Ids
        /// </summary>
        public List<long> DishTypeIds { get; set; }
        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderSourceTypes { get; set; }
        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderTypes { get; set; }
        /// <summary>
        /// 规格Ids
        /// </summary>
        public List<long> SpecIds { get; set; }
    }
}
