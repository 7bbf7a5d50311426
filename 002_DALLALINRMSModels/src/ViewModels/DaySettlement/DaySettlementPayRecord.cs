/*
 * Carries one aggregated payment line: business type, refund flag, original, received and promo
 * amounts, account type id and name, and order count. The online record lists and local pay
 * records use it.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 收款记录
    /// </summary>
    public class DaySettlementPayRecord
    {
        public BusinessType BusinessType { get; set; }
        public bool IsRefund { get; set; }
        public decimal OriginAmount { get; set; }
        public decimal IncomeAmount { get; set; }
        public decimal PromoAmount { get; set; }
        public long PaymentAccountType { get; set; }
        public string PaymentAccountTypeName { get; set; }
        public int OrderCount { get; set; }
    }
}
