/*
 * Chooses whether day settlement follows the business date or the natural day.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.DaySettlement;

/// <summary>
/// 日结算方式
/// </summary>
public enum DaySettlementMode
{
    [Description("按营业日日结")]
    ByBusinessDate = 1,
    /// <summary>
    /// Alias with the same value 1 as ByBusinessDate.
    /// </summary>
    [Description("按营业日日结")]
    UseReferData = ByBusinessDate,
    [Description("按自然时间日结")]
    ByNaturalDay = 2
}
