using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 退菜类型（菜品 return_type）
/// </summary>
public enum OrderDishReturnType
{
    /// <summary>
    /// 普通退菜
    /// </summary>
    [Description("退菜")]
    Normal = 0,
}
