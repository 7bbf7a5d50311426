using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Report
{
    /// <summary>
    /// 报表统计入参基类
    /// </summary>
    public class ReportBaseParamModel : BaseListParamModel
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
    }
}
