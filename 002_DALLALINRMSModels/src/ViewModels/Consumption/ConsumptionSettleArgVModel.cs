/*
 * Settlement argument mapping member card charge flow ids to their overflow refund amounts.
 */
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.Consumption
{
    public class ConsumptionSettleArgVModel
    {
        /// <summary>
        /// Key: MemberCardChargeFlow.Id
        /// </summary>
        public Dictionary<long, decimal> OverflowRefundAmounts { get; set; }
    }
}
