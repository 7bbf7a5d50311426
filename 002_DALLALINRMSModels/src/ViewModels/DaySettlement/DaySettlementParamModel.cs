using System;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 日结参数
    /// </summary>
    public class DaySettlementParamModel
    {
        /// <summary>
        /// 是否按营业日
        /// </summary>
        public bool IsByBusinessDate { get; set; }
        /// <summary>
        /// 营业日
        /// </summary>
        public DateTime BusinessDate { get; set; }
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
