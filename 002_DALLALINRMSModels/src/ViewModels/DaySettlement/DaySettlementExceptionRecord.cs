/*
 * Carries an order exception type with its amount, bill count and dish count for day settlement.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    public class DaySettlementExceptionRecord
    {
        public OrderExceptionType ExceptionType { get; set; }

        public decimal ExceptionAmount { get; set; }

        public int BillCount { get; set; }

        /// <summary>
        /// Decimal, so fractional dish quantities are kept.
        /// </summary>
        public decimal DishCount { get; set; }
    }
}
