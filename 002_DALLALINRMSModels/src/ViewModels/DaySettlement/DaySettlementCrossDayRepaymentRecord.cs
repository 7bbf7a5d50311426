namespace DALLALIN.RMS.Models.ViewModels.DaySettlement;

/// <summary>
/// One row per source business date whose credit was repaid on the settlement day.
/// </summary>
public class DaySettlementCrossDayRepaymentRecord
{
    /// <summary>
    /// 营业日期
    /// </summary>
    public DateTime SourceBusinessDate { get; set; }

    /// <summary>
    /// 还款总单数
    /// </summary>
    public int OrderNum { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal DiffAmount { get; set; }
}
