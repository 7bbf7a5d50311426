namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 营业综合统计报表入参
    /// </summary>
    public class BusinessOverviewReportParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 优惠券统计方式 1-优惠券使用金额 2-优惠券标价
        /// </summary>
        public int CouponSelectType { get; set; }
        /// <summary>
        /// 是否包含预收款
        /// </summary>
        public int IncludeAdvancePayment { get; set; }
    }
}
