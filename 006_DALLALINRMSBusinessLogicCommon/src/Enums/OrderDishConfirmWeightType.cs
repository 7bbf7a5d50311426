using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行的称重确认状态（菜品 confirm_weight_status：0 无需称重 1 待称重 2 已确认）
/// </summary>
public enum OrderDishConfirmWeightType
{
    /// <summary>
    /// 无需称重
    /// </summary>
    [Description("无需称重")]
    NoNeed = 0,

    /// <summary>
    /// 待称重
    /// </summary>
    [Description("待称重")]
    WaitConfirm = 1,

    /// <summary>
    /// 已确认
    /// </summary>
    [Description("已确认")]
    Confirmed = 2,

    /// <summary>
    /// 同 NoNeed
    /// </summary>
    [Description("无需称重")]
    NoWeight = NoNeed,

    /// <summary>
    /// 同 WaitConfirm
    /// </summary>
    [Description("待称重")]
    Waiting = WaitConfirm,

    /// <summary>
    /// 同 WaitConfirm
    /// </summary>
    [Description("待称重")]
    UnConfirm = WaitConfirm,

    /// <summary>
    /// 同 WaitConfirm
    /// </summary>
    [Description("待称重")]
    Confirming = WaitConfirm,

    /// <summary>
    /// 同 WaitConfirm
    /// </summary>
    [Description("待称重")]
    WeightDish = WaitConfirm,

    /// <summary>
    /// 同 NoNeed（无需称重的菜品行，购物车里可直接加减数量）
    /// </summary>
    [Description("无需称重")]
    Yes = NoNeed,

    /// <summary>
    /// 同 Confirmed
    /// </summary>
    [Description("已确认")]
    已确认 = Confirmed,

    /// <summary>
    /// 同 Confirmed
    /// </summary>
    [Description("已确认")]
    扫码实际称重点菜 = Confirmed,
}
