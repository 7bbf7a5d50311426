/*
 * Names the corner badges for dish crossing. Each value is a separate bit, from 1 up to 32.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.CrossDish;

/// <summary>
/// 划菜角标展示
/// </summary>
public enum CrossDishMarkType
{
    [Description("催菜")]
    QuickDish = 0b0001,
    [Description("换台")]
    SwitchTable = 0b0010,
    /// <summary>
    /// Shares the 换台 label with SwitchTable but has its own bit, 4.
    /// </summary>
    [Description("换台")]
    SwitchDishTable = 0b0100,
    [Description("退")]
    ReturnDish = 0b1000,
    [Description("结")]
    Settled = 0b1_0000,
    [Description("急")]
    UrgentQuickDish = 0b10_0000
}
