namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 日营业明细统计表
    /// </summary>
    public class DayBusinessDetailReportParamModel : ReportBaseParamModel
    {
        #region 筛选条件

        /// <summary>
        /// 优惠券统计方式 0-优惠券标价 1-优惠券使用金额
        /// </summary>
        public int CouponSelectType { get; set; }

        /// <summary>
        /// 储值卡支付统计方式(储值、电子券) 0-计入营业收入 1-计入账务合计 2-计入实收
        /// </summary>
        public int MemberCardPaySelectType { get; set; }

        /// <summary>
        /// 合计方式 1-日合计 2-周合计 3-月合计 4-年合计 5-不合计
        /// </summary>
        public int SumType { get; set; }

        /// <summary>
        /// SList<OrderSourceType>(订单业务类型)
        /// </summary>
        public List<int> OrderSourceList { get; set; } = new List<int>();

        #endregion
    }
}
