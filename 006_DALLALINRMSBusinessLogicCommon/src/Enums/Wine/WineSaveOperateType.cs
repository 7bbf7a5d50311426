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

    /// <summary>
    /// 存酒
    /// </summary>
    [Description("存酒")]
    Save = 1,

    /// <summary>
    /// 取酒
    /// </summary>
    [Description("取酒")]
    TakeOut = 2,
}
