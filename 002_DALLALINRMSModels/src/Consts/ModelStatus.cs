using System.ComponentModel;

namespace DALLALIN.RMS.Models.Consts;

/// <summary>
/// 数据状态（status_code 列：1 正常，9 删除）
/// </summary>
public enum ModelStatus
{
    /// <summary>
    /// 正常
    /// </summary>
    [Description("正常")]
    Normal = 1,

    /// <summary>
    /// 删除
    /// </summary>
    [Description("删除")]
    Delete = 9,
}
