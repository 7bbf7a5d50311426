using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 叫号屏份数单位（ShopSystemConfigVModel.DishDisplayUnit）；未设置（0）时按“份”显示
/// </summary>
public enum DishDisplayUnitEnum
{
    /// <summary>
    /// 份
    /// </summary>
    [Description("份")]
    份 = 1,

    /// <summary>
    /// 杯
    /// </summary>
    [Description("杯")]
    杯 = 2,

    /// <summary>
    /// 自定义（取 DishDisplayCustomUnit）
    /// </summary>
    [Description("自定义")]
    自定义 = 3,
}
