/*
 * Gives each table filter status a display name by delegating to the shared GetDescription
 * extension on the enum value.
 */
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;

/// <summary>
/// 餐台筛选状态的扩展方法
/// </summary>
public static class DiningTableStatusTypeExtend
{
    /// <summary>
    /// 状态的显示名称（枚举描述）
    /// </summary>
    public static string GetRemark(this DiningTableStatusType status)
    {
        return status.GetDescription();
    }
}
