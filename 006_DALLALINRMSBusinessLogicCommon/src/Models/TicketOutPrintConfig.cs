namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 出品方案的一种小票打印设置
/// </summary>
public class TicketOutPrintConfig
{
    /// <summary>
    /// 小票类型（PrintTicketType）
    /// </summary>
    public int TicketType { get; set; }

    /// <summary>
    /// 打印份数
    /// </summary>
    public int PrintCount { get; set; }

    /// <summary>
    /// 合并相同菜品（1是）
    /// </summary>
    public int MergeSameDish { get; set; }

    /// <summary>
    /// 合并套餐相同子菜（1是）
    /// </summary>
    public int MergePackageSameSubDish { get; set; }

    /// <summary>
    /// 做法打印方式
    /// </summary>
    public int PracticePrintType { get; set; }
}
