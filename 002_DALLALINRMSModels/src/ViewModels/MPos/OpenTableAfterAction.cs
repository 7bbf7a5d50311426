namespace DALLALIN.RMS.Models.ViewModels.MPos;
#region 枚举类型数据定义
/// <summary>
/// 开台后续动作
/// </summary>
public enum OpenTableAfterAction
{
    /// <summary>
    /// 无
    /// </summary>
    None = 0,
    /// <summary>
    /// 去点菜
    /// </summary>
    OrderDish = 1,
    /// <summary>
    /// 去订金收款
    /// </summary>
    OrderDishAndDeposit = 2,
    /// <summary>
    /// 去团购券绑定
    /// </summary>
    OrderDishAndGroupCoupon = 3,
    /// <summary>
    /// 去确认单
    /// </summary>
    ToConfirmPage = 4
}
#endregion
