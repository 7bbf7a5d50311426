using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 按周期沽清的周期方式
/// </summary>
public enum DishSaleoutCycleMode
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    None = 0,

    /// <summary>
    /// 营业日
    /// </summary>
    [Description("营业日")]
    BusinessDay = 1,

    /// <summary>
    /// 餐段
    /// </summary>
    [Description("餐段")]
    Timespan = 2,

    /// <summary>
    /// 自然周
    /// </summary>
    [Description("自然周")]
    NatureWeek = 3,

    /// <summary>
    /// 按菜品
    /// </summary>
    [Description("按菜品")]
    Product = 4,

    /// <summary>
    /// 同 BusinessDay
    /// </summary>
    [Description("营业日")]
    Day = BusinessDay,
}
