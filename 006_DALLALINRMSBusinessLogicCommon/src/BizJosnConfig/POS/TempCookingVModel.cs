using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;

/// <summary>
/// 临时做法（点餐时手输的做法备注）
/// </summary>
public class TempCookingVModel
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 加价
    /// </summary>
    public decimal? Price { get; set; }

    /// <summary>
    /// 加价方式
    /// </summary>
    public RomRequestPriceType PriceType { get; set; }

    /// <summary>
    /// 是否加价
    /// </summary>
    public bool IsAddPrice { get; set; }

    /// <summary>
    /// 是否出品打印
    /// </summary>
    public bool IsTicketOutPrint { get; set; }

    /// <summary>
    /// 出品方案Id
    /// </summary>
    public long TicketOutId { get; set; }
}
