namespace DALLALIN.RMS.Models.ViewModels.Handover;

/// <summary>
/// 统计类别
/// </summary>
public enum MetricsTypeEnum
{
    /// <summary>
    /// 收入金额
    /// </summary>
    Income = 1,
    /// <summary>
    /// 订单数
    /// </summary>
    OrderCount = 2,
    /// <summary>
    /// 用餐人数
    /// </summary>
    PeopleCount = 3,
    /// <summary>
    /// 消费金额
    /// </summary>
    OriginAmount = 4,
    /// <summary>
    /// 桌均消费
    /// </summary>
    AfterOrderAvg = 5,
    /// <summary>
    /// 单均消费
    /// </summary>
    BeforeOrderAvg = 6,
    /// <summary>
    /// 客均消费
    /// </summary>
    AfterPeopleAvg = 7,
    /// <summary>
    /// 消费人次单次
    /// </summary>
    BeforePeopleAvg = 8,
    /// <summary>
    /// 用餐/座位 比
    /// </summary>
    OccupancyRate = 9,
    /// <summary>
    /// 每个位置的客流量
    /// 翻台率 = 订单量/ 所有座位/ 餐别时段的天数
    /// </summary>
    TurnoverRate = 10,
    /// <summary>
    /// 开台率=开台数/总桌台数（企业/门店+区域/门店）
    /// </summary>
    OpenTableRate = 11,
    /// <summary>
    /// 开台数 = 规定范围内开台数量，非订单数
    /// </summary>
    OpenTableCount = 12,
    /// <summary>
    /// 人*分钟 = 客流量（人数）* 用餐所花分钟数
    /// </summary>
    PeopleMinutes = 13
}
