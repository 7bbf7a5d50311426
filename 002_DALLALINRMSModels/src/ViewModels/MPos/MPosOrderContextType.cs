namespace DALLALIN.RMS.Models.ViewModels.MPos;
/// <summary>
/// 上下文类型
/// </summary>
public enum MPosOrderContextType
{
    /// <summary>
    /// 餐厅开台
    /// </summary>
    Restaurant = 1,
    /// <summary>
    /// 小吃开台
    /// 只能点菜
    /// </summary>
    Snack = 2,
}
