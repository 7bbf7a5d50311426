namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 消费单状态的分界值（消费单状态即 DiningOrderStatus）
/// </summary>
public static class ConsumptionStatus
{
    /// <summary>
    /// 已结账：状态小于它的消费单未结账
    /// </summary>
    public const DiningOrderStatus payed = DiningOrderStatus.ClearPaid;

    /// <summary>
    /// 同 payed
    /// </summary>
    public const DiningOrderStatus 结账 = DiningOrderStatus.ClearPaid;
}
