/*
 * Converts a table-page navigation feature into a drag-and-drop menu item.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 桌台页导航栏功能的扩展方法
/// </summary>
public static class NavigationBarTableOrderTypeExtend
{
    /// <summary>
    /// 功能转为可拖动排序的菜单项（默认显示，按枚举值排序，名称为枚举描述）
    /// </summary>
    public static DragDropItemVModel GetNavigationBarTableOrderTypeToDragDropItemVModel(this NavigationBarTableOrderType type)
    {
        string name = type.GetDescription();
        // The enum value is both the Id and the starting SortIndex, so the default order follows
        // the numeric values.
        return new DragDropItemVModel
        {
            Id = (int)type,
            Name = name,
            IsShow = true,
            SortIndex = (int)type
        };
    }
}
