using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 订金/押金类型
/// </summary>
public enum DepositType
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    全部 = 0,

    /// <summary>
    /// 消费押金
    /// </summary>
    [Description("消费押金")]
    消费押金 = 1,

    /// <summary>
    /// 预订订金
    /// </summary>
    [Description("预订订金")]
    预订订金 = 2,

    /// <summary>
    /// 自助押金
    /// </summary>
    [Description("自助押金")]
    自助押金 = 3,

    /// <summary>
    /// 同 消费押金
    /// </summary>
    [Description("消费押金")]
    Cash = 消费押金,

    /// <summary>
    /// 同 预订订金
    /// </summary>
    [Description("预订订金")]
    Book = 预订订金,

    /// <summary>
    /// 同 预订订金
    /// </summary>
    [Description("预订订金")]
    Booking = 预订订金,

    /// <summary>
    /// 同 预订订金
    /// </summary>
    [Description("预订订金")]
    Reserve = 预订订金,

    /// <summary>
    /// 同 预订订金
    /// </summary>
    [Description("预订订金")]
    定金 = 预订订金,
}
