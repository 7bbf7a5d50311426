namespace DALLALIN.RMS.Models.Enums.CrossDish;
/// <summary>
/// 划菜状态
/// </summary>
public enum CrossDishStatus
{
    /// <summary>
    /// 未出餐
    /// </summary>
    UnCross = 0,
    /// <summary>
    /// 已划菜
    /// </summary>
    Crossed = 1
}
