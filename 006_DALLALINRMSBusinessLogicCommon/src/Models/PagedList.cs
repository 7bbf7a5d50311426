namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 分页列表（当前页数据、总数与汇总行）
/// </summary>
public class PagedList<T>
{
    /// <summary>
    /// 当前页数据
    /// </summary>
    public List<T> Items { get; set; } = new List<T>();

    /// <summary>
    /// 总条数
    /// </summary>
    public int TotalCount { get; set; }

    /// <summary>
    /// 汇总数据（汇总行取第一项）
    /// </summary>
    public List<T> SummaryData { get; set; }
}
