using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品沽清方式
/// </summary>
public enum DishSaleOutType
{
    /// <summary>
    /// 长期沽清
    /// </summary>
    [Description("长期沽清")]
    Permanent = 1,

    /// <summary>
    /// 今日沽清
    /// </summary>
    [Description("今日沽清")]
    EndDay = 2,

    /// <summary>
    /// 按总数沽清
    /// </summary>
    [Description("按总数沽清")]
    LimitedForTotal = 3,

    /// <summary>
    /// 按周期沽清
    /// </summary>
    [Description("按周期沽清")]
    LimitedForDay = 4,

    /// <summary>
    /// 同 LimitedForTotal
    /// </summary>
    [Description("按总数沽清")]
    ToTalCycle = LimitedForTotal,

    /// <summary>
    /// 同 LimitedForDay
    /// </summary>
    [Description("按周期沽清")]
    Cycle = LimitedForDay,
}
