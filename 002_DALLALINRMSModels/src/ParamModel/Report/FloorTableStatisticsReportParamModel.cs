using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 餐厅餐台统计报表入参
    /// </summary>
    public class FloorTableStatisticsReportParamModel : ReportBaseParamModel
    {
        /// <summary>
        /// 统计方式 1-按餐厅 2-按餐台
        /// </summary>
        public int StatisticsType { get; set; }

        /// <summary>
        /// SList<OrderSourceType>
        /// </summary>
        public List<int> OrderSourceList { get; set; } = new List<int>();
        /// <summary>
        /// 筛选类型 1-按餐台 2-按餐厅
        /// </summary>
        public int SelectType { get; set; }
        /// <summary>
        /// 餐台Ids
        /// </summary>
        public List<long> TableIdList { get; set; }
        /// <summary>
        /// 餐厅Ids
        /// </summary>
        public List<long> FloorIdList { get; set; }
    }
}
