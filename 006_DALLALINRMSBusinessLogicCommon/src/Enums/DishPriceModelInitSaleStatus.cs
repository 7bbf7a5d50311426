using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 点菜菜品加载时的售卖时段状态
/// </summary>
public enum DishPriceModelInitSaleStatus
{
    /// <summary>
    /// 不限售卖时段
    /// </summary>
    [Description("正常")]
    Normal = 0,

    /// <summary>
    /// 限时段售卖，当前在售卖时段内
    /// </summary>
    [Description("时段")]
    SalePeriodLimited = 1,

    /// <summary>
    /// 当前不在售卖时段
    /// </summary>
    [Description("非售卖时段")]
    NotInSalePeriod = 2,

    /// <summary>
    /// 同 SalePeriodLimited
    /// </summary>
    [Description("时段")]
    TimeLimited = SalePeriodLimited,

    /// <summary>
    /// 同 NotInSalePeriod
    /// </summary>
    [Description("非售卖时段")]
    OutOfSaleTime = NotInSalePeriod,
}
