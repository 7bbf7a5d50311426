namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 消费单异常明细入参
    /// </summary>
    public class ConsumptionExceptionReportParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 消费单号
        /// </summary>
        public string? OrderNo { get; set; }

        /// <summary>
        /// 异常类型 0-全部 1-赠菜 2-整单折扣 3-抹零 4-退菜 9-其他
        /// </summary>
        public int ExceptionType { get; set; }
    }
}
