/*
 * Holds one business type's member balance movement: the total, its self-paid and given parts, and
 * a bill count stored as a decimal.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 会员余额变化记录
    /// </summary>
    public class DaySettlementMemberBalanceChangeRecord
    {
        public BusinessType BusinessType { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal SelfAmount { get; set; }
        public decimal GiveAmount { get; set; }
        public decimal BillCount { get; set; }
    }
}
