/*
 * Supports the whole-order manual discount window at checkout: one method measures the most such a
 * discount could take off, and the other names the discounts it would replace.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：整单手动折扣/减免的可优惠金额与优惠冲突（结账页折扣减免窗口用）
/// </summary>
public partial class ConsumptionLogic
{
    #region 整单手动折扣

    /// <summary>
    /// 整单手动折扣/减免最多可优惠的金额：与 SetOrderManualDiscount 参与的菜品相同（未退、未赠送且允许手动打折，
    /// 强制时不限），不计已有的整单手动折扣与减免，为这些菜品扣除其他优惠（抹零除外）后的应收合计
    /// </summary>
    /// <param name="isForce">不打折项是否参与优惠</param>
    public decimal GetOrderManualDiscountMaxAmount(bool isForce)
    {
        // Asks the object DeepClone returns to drop any whole-order manual discount and hand back
        // the eligible items, then sums their remain values; with no eligible item the sum is 0.
        return DeepClone().RemoveOrderManualDiscountAndGetItems(isForce).Sum(t => t.remain);
    }

    /// <summary>
    /// 使用整单手动折扣/减免会失效的优惠：已有的整单手动折扣与减免（会被替换），返回其名称
    /// </summary>
    public List<string> CheckManualOrderDiscountPromoConflict(ManualOrderDiscountParamVModel param)
    {
        // Only the rate and amount kinds of manual order discount count. A null promo list gives
        // no names.
        return PromoNames((ConsumptionPromos ?? new List<ConsumptionPromoData>())
            .Where(t => t.PromoCode == PromotionCode.ManualOrderDiscountRate || t.PromoCode == PromotionCode.ManualOrderDiscountAmount));
    }

    #endregion
}
