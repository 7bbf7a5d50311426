/*
 * Carries a day-settlement row for a named coupon: account type, order and pay counts, and
 * original, promo and income amounts.
 */
namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    public class DaySettlementGroupCouponRecord
    {
        public long PaymentAccountType { get; set; }
        public string CouponName { get; set; }
        public int OrderCount { get; set; }
        public int PayCount { get; set; }
        public decimal PromoAmount { get; set; }
        public decimal OriginAmount { get; set; }
        public decimal IncomeAmount { get; set; }
    }
}
