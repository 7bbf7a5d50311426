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

    /// <summary>
    /// 打印方式（1 时可设置套餐子菜、加料的打印方式）
    /// </summary>
    public int PrintType { get; set; }

    /// <summary>
    /// 套餐子菜打印方式
    /// </summary>
    public int PackageSubDishPrintType { get; set; }

    /// <summary>
    /// 加料打印方式
    /// </summary>
    public int FeedingPrintType { get; set; }

    /// <summary>
    /// 是否打印换台单
    /// </summary>
    public bool IsPrintExchangeTableTicketValue { get; set; }
}
