namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 菜品规格（由 BiDishSpecMapInfo / BiSpecInfo 同名属性复制）
/// </summary>
public class DishSpecModel
{
    /// <summary>
    /// 规格Id
    /// </summary>
    public long SpecId { get; set; }

    /// <summary>
    /// 规格名称
    /// </summary>
    public string SpecName { get; set; }

    /// <summary>
    /// 原价（菜品规格价格）
    /// </summary>
    public decimal OriginPrice { get; set; }

    /// <summary>
    /// 是否默认规格
    /// </summary>
    public bool IsDefault { get; set; }

    /// <summary>
    /// 起点数量（点菜时的最少数量）
    /// </summary>
    public decimal StartNum { get; set; }
}
