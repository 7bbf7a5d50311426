using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 明细是否已退（OrderItemData.IsReturn：0 未退，1 已退）
/// </summary>
public enum OrderDishIsReturnType
{
    /// <summary>
    /// 未退
    /// </summary>
    [Description("未退")]
    No = 0,

    /// <summary>
    /// 已退
    /// </summary>
    [Description("已退")]
    Yes = 1,
}
