namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 会员充值及余额汇总表参数类
    /// </summary>
    public class MemRechargeBalanceSumarryParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 汇总类型 1-按会员卡汇总 2-合计汇总
        /// </summary>
        public int SumarryType { get; set; }

        /// <summary>
        /// 卡类型ID集合
        /// </summary>
        public List<int> CardTypeList { get; set; } = new List<int>();
    }
}
