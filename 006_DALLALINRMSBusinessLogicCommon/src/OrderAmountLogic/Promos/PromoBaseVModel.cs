using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;

/// <summary>
/// 可用于消费单的优惠（营销活动）
/// </summary>
public class PromoBaseVModel
{
    /// <summary>
    /// 活动Id（与 ConsumptionPromoData.ActivityId 对应）
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 活动名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 优惠编码
    /// </summary>
    public PromotionCode PromoCode { get; set; }

    /// <summary>
    /// 所属权益卡Id（权益卡活动才有）
    /// </summary>
    public long EquitiesCardId { get; set; }

    /// <summary>
    /// 优惠类型名称（优惠编码的名称）
    /// </summary>
    public virtual string GetPromotionTypeName()
    {
        return ConsumptionLogic.GetPromoName(PromoCode);
    }
}
