using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;

/// <summary>
/// 存取酒操作类型
/// </summary>
public enum WineSaveOperateType
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    None = 0,
}
