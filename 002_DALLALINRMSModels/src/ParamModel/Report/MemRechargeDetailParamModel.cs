namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 会员充值记录入参
    /// </summary>
    public class MemRechargeDetailParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string? OrderNo { get; set; }

        /// <summary>
        /// 会员信息
        /// </summary>
        public string? MemberInfo { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string? CardNo { get; set; }

        /// <summary>
        /// 卡类型
        /// </summary>
        public List<int>? CardTypeList { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public List<int>? BusinessTypeList { get; set; }
    }
}
