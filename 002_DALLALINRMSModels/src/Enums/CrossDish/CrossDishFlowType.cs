namespace DALLALIN.RMS.Models.Enums.CrossDish;
/// <summary>
/// 划菜流程状态
/// </summary>
public enum CrossDishFlowType
{
    /// <summary>
    /// 无流程
    /// </summary>
    NoFlow = 0,
    /// <summary>
    /// 配菜：完成
    /// </summary>
    PrepareCompleted = 1,
    /// <summary>
    /// 配菜：制作
    /// </summary>
    PrepareMaked,
    /// <summary>
    /// 制作：完成
    /// </summary>
    MakedCompleted,
    /// <summary>
    /// 配菜：制作：完成
    /// </summary>
    PrepareMakedCompleted
}
