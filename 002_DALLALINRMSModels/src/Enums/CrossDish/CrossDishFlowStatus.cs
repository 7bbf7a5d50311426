namespace DALLALIN.RMS.Models.Enums.CrossDish;
/// <summary>
/// 划菜每个步骤状态
/// </summary>
public enum CrossDishFlowStatus
{
    None = 0,
    /// <summary>
    /// 配菜
    /// </summary>
    Prepare = 1,
    /// <summary>
    /// 制作
    /// </summary>
    Maked = 2,

    /// <summary>
    /// Value 3 is skipped, and Completed is 4. None is 0 and has no comment text.
    /// </summary>
    Completed = 4
}
