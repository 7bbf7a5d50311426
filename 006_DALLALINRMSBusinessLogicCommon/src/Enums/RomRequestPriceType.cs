using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 做法的加价方式（bi_request.request_price_type）
/// </summary>
public enum RomRequestPriceType
{
    /// <summary>
    /// 固定加价：不随菜品数量变化
    /// </summary>
    [Description("固定加价")]
    固定加价 = 1,

    /// <summary>
    /// 按数量加价
    /// </summary>
    [Description("按数量加价")]
    按数量加价 = 2,

    /// <summary>
    /// 同 固定加价（只加一次价）
    /// </summary>
    [Description("固定加价")]
    OnlyOnePrice = 固定加价,
}
