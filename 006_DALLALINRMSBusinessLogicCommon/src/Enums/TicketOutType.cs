using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 出品方案类型（出品方案 ticket_out_type：1 小票模式 2 膳道模式）
/// </summary>
public enum TicketOutType
{
    /// <summary>
    /// 出品打印
    /// </summary>
    [Description("出品打印")]
    出品打印 = 1,
}
