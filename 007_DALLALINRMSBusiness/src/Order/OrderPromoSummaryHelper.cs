/*
 * Turns an order's amount logic into a flat list of promotion lines for display. Per-dish gifts
 * and discounts come first. They are followed by consumption-level promotions grouped by code and
 * activity name. A null logic gives an empty list.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 订单优惠汇总
    /// </summary>
    public static class OrderPromoSummaryHelper
    {
        /// <summary>
        /// 按菜品维度汇总订单的优惠：各菜品的赠送（原价合计）与折扣（售价金额-应收-菜品优惠），
        /// 再加消费单优惠（按优惠编码与活动名称合并）；金额为 0 的不列出
        /// </summary>
        public static List<OrderPromoSummaryVModel> BuildOrderDishPromoSummary(ConsumptionLogic orderLogic)
        {
            var result = new List<OrderPromoSummaryVModel>();
            if (orderLogic == null) return result;
            // Amounts are recalculated first so the item and promo figures read below are current.
            orderLogic.CalcConsumptionAmount();
            foreach (var item in orderLogic.OrderItems.Where(t => t.IsReturn == 0))
            {
                // A gifted dish reports its full origin amount and is never also listed as a
                // discount.
                if (item.FreeType != 0 && item.TotalOriginAmount > 0)
                {
                    result.Add(new OrderPromoSummaryVModel { TagName = "赠送", DisplayName = item.ItemName, TotalPromoAmount = item.TotalOriginAmount });
                }
                else if (item.ItemAmount > item.ItemActualAmount + item.ItemPromoAmount)
                {
                    // Example: ItemAmount 50, ItemActualAmount 40, ItemPromoAmount 5 gives a
                    // discount line of 5.
                    result.Add(new OrderPromoSummaryVModel { TagName = "折扣", DisplayName = item.ItemName, TotalPromoAmount = item.ItemAmount - item.ItemActualAmount - item.ItemPromoAmount });
                }
            }
            // Groups whose amounts sum to zero are skipped. The tag comes from the first entry's
            // PromoType, and a blank activity name falls back to GetPromoName for the code.
            foreach (var group in orderLogic.ConsumptionPromos.GroupBy(t => new { t.PromoCode, t.ActivityName }))
            {
                decimal amount = group.Sum(t => t.TotalPromoAmount);
                if (amount == 0) continue;
                result.Add(new OrderPromoSummaryVModel
                {
                    TagName = group.First().PromoType.GetDescription(),
                    DisplayName = group.Key.ActivityName.IsNullOrWhiteSpace() ? ConsumptionLogic.GetPromoName(group.Key.PromoCode) : group.Key.ActivityName,
                    TotalPromoAmount = amount
                });
            }
            return result;
        }
    }
}
