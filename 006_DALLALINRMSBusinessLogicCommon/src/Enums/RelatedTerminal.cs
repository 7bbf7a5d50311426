using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 出品方案关联设备方式（1 全部设备 2 部分设备）
/// </summary>
public enum RelatedTerminal
{
    /// <summary>
    /// 部分设备（按出品明细中的设备）
    /// </summary>
    [Description("部分设备")]
    Device = 2,
}
