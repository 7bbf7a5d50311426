using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方外卖配送状态
/// </summary>
public enum ThirdTakeoutDeliveryStatus
{
    /// <summary>
    /// 待配送
    /// </summary>
    [Description("待配送")]
    WaitingPickup = 0,

    /// <summary>
    /// 配送中
    /// </summary>
    [Description("配送中")]
    Delivering = 1,

    /// <summary>
    /// 已送达
    /// </summary>
    [Description("已送达")]
    Delivered = 2,
}
