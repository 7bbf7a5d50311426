using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 出品方案及其明细
/// </summary>
public class TicketOutVModel
{
    /// <summary>
    /// 出品方案
    /// </summary>
    public BiTicketOutInfo TicketOut { get; set; }

    /// <summary>
    /// 出品方案明细
    /// </summary>
    public List<TicketOutDetailsModel> TicketOutDetails { get; set; } = new List<TicketOutDetailsModel>();
}
