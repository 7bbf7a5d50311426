namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 流水号类型
/// </summary>
public enum SerialNumberType
{
    /// <summary>
    /// 就餐单
    /// </summary>
    DiningOrder = 2,
    /// <summary>
    /// 消费单
    /// </summary>
    Consumption = 3,
    /// <summary>
    /// 今日第几个流水
    /// </summary>
    DayFlowNo=13,
    /// <summary>
    /// 小吃取号流水号
    /// </summary>
    SnackWordTakeNumber = 4
}
