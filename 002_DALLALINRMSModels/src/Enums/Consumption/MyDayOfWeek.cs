/*
 * Names the weekdays with Chinese Description labels, from Sunday at 0 through Saturday at 6. This
 * is the same numbering as System.DayOfWeek, so an integer cast between the two keeps the day.
 */
using System;
using System.ComponentModel;

#nullable enable
namespace DALLALIN.RMS.Models.Enums.Consumption;

/// <summary>
/// 消费单中使用的星期类型
/// </summary>
[Serializable]
public enum MyDayOfWeek
{
    [Description("星期日")]
    Sunday = 0,
    [Description("星期一")]
    Monday,
    [Description("星期二")]
    Tuesday,
    [Description("星期三")]
    Wednesday,
    [Description("星期四")]
    Thursday,
    [Description("星期五")]
    Friday,
    [Description("星期六")]
    Saturday
}
