using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 出品方案关联桌台方式（1 全部桌台 2 部分桌台 3 部分区域）
/// </summary>
public enum RelatedDiningTable
{
    /// <summary>
    /// 部分桌台（按出品明细中的桌台）
    /// </summary>
    [Description("部分桌台")]
    Table = 2,

    /// <summary>
    /// 部分区域（按出品明细中的楼层，另可排除桌台）
    /// </summary>
    [Description("部分区域")]
    DiningHall = 3,
}
