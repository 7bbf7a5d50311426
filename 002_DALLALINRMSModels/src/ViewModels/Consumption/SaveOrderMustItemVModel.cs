/*
 * Pairs an order item with a MustOrderPlanModel, recording the TrigeType with its name,
 * TrigeItemId and TrigeSpecId.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Models.ViewModels.Consumption
{
    public class SaveOrderMustItemVModel
    {
        public OrderItemData Item { get; set; }
        public MustOrderPlanModel MustOrderPlan { get; set; }
        public int TrigeType { get; set; }
        public string TrigeTypeName { get; set; }
        public long TrigeItemId { get; set; }
        public long TrigeSpecId { get; set; }
        /// <summary>
        /// Held as a decimal, so fractional quantities are possible.
        /// </summary>
        public decimal MustNum { get; set; }
    }
}
