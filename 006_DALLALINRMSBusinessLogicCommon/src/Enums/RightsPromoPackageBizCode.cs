namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 权益优惠业务编码（对应消费单优惠的优惠码）
/// </summary>
public static class RightsPromoPackageBizCode
{
    /// <summary>
    /// 自动抹零：订单引擎以“抹零”优惠码记录抹零金额（ConsumptionLogic 计算 AutoRoundoffAmount）
    /// </summary>
    public const PromotionCode 自动抹零 = PromotionCode.PresentMaling;
}
