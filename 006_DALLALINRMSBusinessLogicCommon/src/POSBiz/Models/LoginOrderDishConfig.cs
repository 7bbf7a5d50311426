namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;

/// <summary>
/// 登录用户可点的菜品或菜类
/// </summary>
public class LoginOrderDishConfig
{
    /// <summary>
    /// 范围类型（菜品或菜类）
    /// </summary>
    public int ItemType { get; set; }

    /// <summary>
    /// 菜品Id或菜类Id
    /// </summary>
    public long ItemId { get; set; }
}
