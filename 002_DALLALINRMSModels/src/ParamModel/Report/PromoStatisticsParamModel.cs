namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// DateType picks day, week, month or year totals. OrderTypeList here holds transaction types
    /// (0 all, 1 receipt, 2 refund), not order types. The list filters are null when not sent.
    /// </summary>
    public class PromoStatisticsParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计类型 1-日合计 2-周合计 3-月合计 4-年合计
        /// </summary>
        public int DateType { get; set; }
        /// <summary>
        /// 优惠方式 1-会员折扣 2-整单折扣 3-会员改价 4-议价 5-收银商品改价 6-订单优惠券 7-商品优惠券 11-营销活动 15-时价商品 16-会员价 17-商品折扣
        /// </summary>
        public List<int> PromotionCodeList { get; set; }
        /// <summary>
        /// 订单来源 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderSourceList { get; set; }
        /// <summary>
        /// 交易类型 0-全部 1-收款 2-退款
        /// </summary>
        public List<int> OrderTypeList { get; set; }
        /// <summary>
        /// 优惠名称
        /// </summary>
        public string? PromoName { get; set; }
    }
    /// <summary>
    /// The detail version adds OrderNo and filters by ActivityName, where the summary uses
    /// PromoName.
    /// </summary>
    public class PromoStatisticsDetailParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计类型 1-日合计 2-周合计 3-月合计 4-年合计
        /// </summary>
        public int DateType { get; set; }
        /// <summary>
        /// 消费单号
        /// </summary>
        public string? OrderNo { get; set; }
        /// <summary>
        /// 优惠方式 1-会员折扣 2-整单折扣 3-会员改价 4-议价 5-收银商品改价 6-订单优惠券 7-商品优惠券 11-营销活动 15-时价商品 16-会员价 17-商品折扣
        /// </summary>
        public List<int> PromotionCodeList { get; set; }
        /// <summary>
        /// 订单来源 1-堂食 2-外卖 3-自提 4-预约送达 5-按零售 6-微营销
        /// </summary>
        public List<int> OrderSourceList { get; set; }
        /// <summary>
        /// 交易类型 0-全部 1-收款 2-退款
        /// </summary>
        public List<int> OrderTypeList { get; set; }
        /// <summary>
        /// 优惠名称
        /// </summary>
        public string? ActivityName { get; set; }
    }
}
