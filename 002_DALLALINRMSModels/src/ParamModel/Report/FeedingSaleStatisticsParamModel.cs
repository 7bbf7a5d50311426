namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// Filters by RequestIds and by the order source and type lists. All three stay null when not
    /// sent.
    /// </summary>
    public class FeedingSaleStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 配送点Ids
        /// </summary>
        public List<long> RequestIds { get; set; }
        /// <summary>
        /// 订单来源 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderSourceTypes { get; set; }
        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderTypes { get; set; }
    }
}
