namespace DALLALIN.RMS.Models.Enums.Consumption;

/// <summary>
/// 结算模式
/// </summary>
public enum SettleMode : short
{
    /// <summary>
    /// 堂食
    /// </summary>
    Restaurant = 1,
    /// <summary>
    /// 小吃自取
    /// </summary>
    SnackDining = 2,
    /// <summary>
    /// 小吃送餐
    /// </summary>
    SnackSendDish = 3,
    /// <summary>
    /// 小吃自动取
    /// </summary>
    SnackAutoSettle = 4
}
