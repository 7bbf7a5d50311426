using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行的自助餐标记（菜品 buffet_flag：1 自助餐主菜 2 自助餐子菜，与套餐标记同序）
/// </summary>
public enum OrderDishBuffetFlag
{
    /// <summary>
    /// 自助餐主菜
    /// </summary>
    [Description("自助餐主菜")]
    Buffet = 1,

    /// <summary>
    /// 自助餐子菜
    /// </summary>
    [Description("自助餐子菜")]
    BuffetItem = 2,

    /// <summary>
    /// 同 Buffet
    /// </summary>
    [Description("自助餐主菜")]
    IsBuffet = Buffet,

    /// <summary>
    /// 同 Buffet
    /// </summary>
    [Description("自助餐主菜")]
    Yes = Buffet,

    /// <summary>
    /// 同 BuffetItem
    /// </summary>
    [Description("自助餐子菜")]
    BuffetDish = BuffetItem,

    /// <summary>
    /// 同 BuffetItem
    /// </summary>
    [Description("自助餐子菜")]
    Child = BuffetItem,

    /// <summary>
    /// 同 BuffetItem
    /// </summary>
    [Description("自助餐子菜")]
    Passed = BuffetItem,

    /// <summary>
    /// 同 BuffetItem
    /// </summary>
    [Description("自助餐子菜")]
    BuffetChoose = BuffetItem,
}
