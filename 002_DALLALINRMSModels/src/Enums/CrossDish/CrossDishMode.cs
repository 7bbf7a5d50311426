namespace DALLALIN.RMS.Models.Enums.CrossDish;

/// <summary>
/// 划菜展示模式
/// </summary>
public enum CrossDishMode
{
    /// <summary>
    /// 简易
    /// </summary>
    Simple = 1,
    /// <summary>
    /// 汇总
    /// </summary>
    Summary,
    /// <summary>
    /// 订单
    /// </summary>
    Order,
}
