using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// DateType uses 1, 3 and 4 for day, week and month, with no 2. StatisticsType and
    /// StatisticalPeriod describe the same two time bases with opposite numbers: 1 is usage time in
    /// one and verify time in the other.
    /// </summary>
    public class ThirdCouponReconciliationParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计周期 1-日 3-周 4-月
        /// </summary>
        public int DateType { get; set; }

        /// <summary>
        /// 统计方式 1-使用时间 2-核销时间
        /// </summary>
        public int StatisticsType { get; set; }

        /// <summary>
        /// 对账状态 1已对账 2未对账
        /// </summary>
        public int ReconciliationStatus { get; set; }

        /// <summary>
        /// 统计周期 1-核销时间 2-使用时间
        /// </summary>
        public int StatisticalPeriod { get; set; }
        /// <summary>
        /// 券名
        /// </summary>
        public string CouponName { get; set; }
        /// <summary>
        /// 券来源
        /// </summary>
        public List<int> CouponSourceList { get; set; }
    }

    /// <summary>
    /// Here DateType holds the time basis and StatisticalDimension holds day, week or month.
    /// ThirdPlatformType is a plain int with the platform codes, for example 7 or 25. GroupByShop
    /// is a bool, even though its comment gives 0/1.
    /// </summary>
    public class ThirdCouponReconciliationDetailParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计周期 1-核销时间 2-使用时间
        /// </summary>
        public int StatisticalPeriod { get; set; }

        /// <summary>
        /// 统计方式 1-使用时间 2-核销时间
        /// </summary>
        public int DateType { get; set; }
        /// <summary>
        /// 统计维度 1-按天 2-按周 3-按月
        /// </summary>
        public int StatisticalDimension { get; set; }

        /// <summary>
        /// 否按门店分组 0-否 1-是
        /// </summary>
        public bool GroupByShop { get; set; }

        /// <summary>
        /// 券名名称
        /// </summary>
        public string CouponName { get; set; }
        /// <summary>
        /// 券项id 核销者v4产生
        /// </summary>
        public string CouponItemId { get; set; }
        /// <summary>
        /// 券来源
        /// </summary>
        public List<int> OrderSourceItems { get; set; }
        /// <summary>
        /// 第三方平台类型 7-美团 25-抖音...
        /// </summary>
        public int ThirdPlatformType { get; set; }
        /// <summary>
        /// 记录类型 1.第三方核销 2.第三方退款
        /// </summary>
        public int RecordType { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public long OperatorId { get; set; }
        /// <summary>
        /// 对账状态  1已对账 2未对账
        /// </summary>
        public int ReconciliationStatus { get; set; }
        /// <summary>
        /// 券码
        /// </summary>
        public string CouponCode { get; set; }
    }
}
