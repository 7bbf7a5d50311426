using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 预订类型
/// </summary>
public enum BookingOrderType
{
    /// <summary>
    /// 普通预订
    /// </summary>
    [Description("普通预订")]
    Normal = 1,

    /// <summary>
    /// 宴会预订
    /// </summary>
    [Description("宴会预订")]
    Banquet = 2,

    /// <summary>
    /// 同 Normal（散台预订）
    /// </summary>
    [Description("普通预订")]
    Hall = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("普通预订")]
    普通预定 = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("普通预订")]
    普通预订 = Normal,

    /// <summary>
    /// 同 Banquet
    /// </summary>
    [Description("宴会预订")]
    宴会预定 = Banquet,

    /// <summary>
    /// 同 Banquet
    /// </summary>
    [Description("宴会预订")]
    宴会预订 = Banquet,
}
