/*
 * Names how a time-range charge is priced: fixed, set per weekday, or a chosen fixed plan.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Consumption;
/// <summary>
/// 时段计费-价格计费方式
/// </summary>
public enum TimeChargeOfferType
{
    [Description("固定")]
    Fixed = 1,
    [Description("每周天单独设置")]
    WeekDay= 2,
    [Description("自选固定方案")]
    SelectFixed = 3
}
