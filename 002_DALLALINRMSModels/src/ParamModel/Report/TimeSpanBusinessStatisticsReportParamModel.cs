using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 时段营业统计入参
    /// </summary>
    public class TimeSpanBusinessStatisticsReportParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计方式 1-口单以小时为单位，2-小单主口单挂钩，以小时为单位，3-小单主口单挂钩，时间段为单位，4-口单以时间段为单位
        /// </summary>
        public int StatisticsType { get; set; }

        /// <summary>
        /// 时间维度 1-天 2-周 3-月 4-年
        /// </summary>
        public int TimeDimension { get; set; }

        /// <summary>
        /// 时间粒度 1-按营业日返回数据 2-按自然日返回数据
        /// </summary>
        public int TimeParticle { get; set; } = 1;

        /// <summary>
        /// 订单时间类型 1-账务日期 2-下单时间
        /// </summary>
        public int OrderTimeType { get; set; }

        /// <summary>
        /// 是否统计按餐厅分组 1-是 0-否
        /// </summary>
        public int IsGroupByFloor { get; set; }

        /// <summary>
        /// SList<OrderSourceType>
        /// </summary>
        public List<int> OrderSourceList { get; set; } = new List<int>();

        /// <summary>
        /// List<OrderType>订单类型集合
        /// </summary>
        public List<int> OrderTypeList { get; set; } = new List<int>();

        /// <summary>
        /// 时间段集合
        /// </summary>
        public List<TimeRange> TimeRangeList { get; set; } = new List<TimeRange>();
    }
}
