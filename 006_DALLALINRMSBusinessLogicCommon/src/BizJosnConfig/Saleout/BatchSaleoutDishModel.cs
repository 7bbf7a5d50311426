namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;

/// <summary>
/// 批量沽清的一个菜品
/// </summary>
public class BatchSaleoutDishModel
{
    /// <summary>
    /// 菜品Id
    /// </summary>
    public long DishId { get; set; }

    /// <summary>
    /// 菜品名称
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 规格Id
    /// </summary>
    public long SpecId { get; set; }

    /// <summary>
    /// 规格名称
    /// </summary>
    public string SpecName { get; set; }
}
