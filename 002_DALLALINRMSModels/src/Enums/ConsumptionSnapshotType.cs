namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 消费单快照
/// </summary>
public enum ConsumptionSnapshotType
{
    /// <summary>
    /// 退单
    /// </summary>
    ReturnOrder = 1,
    /// <summary>
    /// 退菜
    /// </summary>
    ReturnDish,
    /// <summary>
    /// 重结还原
    /// </summary>
    ReSettlement
}
