using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement;

/// <summary>
/// Aggregated order row; OrderStatus is a raw int while type and source are enums.
/// </summary>
public class DaySettlementOrderRecord
{
    /// <summary>
    /// ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 账单状态
    /// </summary>
    public int OrderStatus { get; set; }

    /// <summary>
    /// 订单类型
    /// </summary>
    public OrderType OrderType { get; set; }
    
    /// <summary>
    /// 订单来源
    /// </summary>
    public OrderSourceType OrderSource { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }

    /// <summary>
    /// 账单数
    /// </summary>
    public int OrderCount { get; set; }

    /// <summary>
    /// 原价金额
    /// </summary>
    public decimal OriginAmount { get; set; }

    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal IncomeAmount { get; set; }

    /// <summary>
    /// 用餐总人数
    /// </summary>
    public int PeopleCount { get; set; }

    /// <summary>
    /// 桌台数
    /// </summary>
    public int TableCount { get; set; }

    /// <summary>
    /// 总就餐时长(分钟)
    /// </summary>
    public int TotalMinutes { get; set; }

    /// <summary>
    /// 实收服务费
    /// </summary>
    public decimal ServiceIncomeAmount { get; set; }
}
