/*
 * Describes one stored day settlement for listing, with each field's Display name serving as its
 * label.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using System;
using System.ComponentModel.DataAnnotations;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 日结记录
    /// </summary>
    public class DaySettlementRecordViewModel
    {
        public long DaySettlementId { get; set; }

        [Display(Name = "日结号")]
        public long DaySettlementNo { get; set; }

        [Display(Name = "日结人")]
        public string OperatorName { get; set; }

        [Display(Name = "日结时间")]
        public DateTime DaySettlementTime { get; set; }

        [Display(Name = "营业日")]
        public DateTime BusinessDate { get; set; }

        [Display(Name = "营业收入")]
        public decimal BusinessIncome { get; set; }

        [Display(Name = "营业收款")]
        public decimal BusinessPay { get; set; }

        [Display(Name = "开始时间")]
        public DateTime BeginTime { get; set; }

        [Display(Name = "结束时间")]
        public DateTime EndTime { get; set; }

        [Display(Name = "备注")]
        public string Remark { get; set; }

        /// <summary>
        /// The mode is text here, while DaySettlementResultViewModel keeps it as an int (1 for by
        /// business period, 2 for by business day).
        /// </summary>
        [Display(Name = "日结模式")]
        public string DaySettlementMode { get; set; }

        /// <summary>
        /// Carries the same Display label as DaySettlementNo, so the two read alike wherever labels
        /// are taken from that attribute.
        /// </summary>
        [Display(Name = "日结号")]
        public long ParentDaySettlementId { get; set; }
    }

}
