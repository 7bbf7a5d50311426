namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 购物车菜品换规格参数
/// </summary>
public class ChangeOrderItemSpecParamVModel
{
    /// <summary>
    /// 新规格Id
    /// </summary>
    public long SpecId { get; set; }

    /// <summary>
    /// 新规格名称
    /// </summary>
    public string SpecName { get; set; }

    /// <summary>
    /// 新规格的售价（时价菜保留手动改过的价格）
    /// </summary>
    public decimal SalePrice { get; set; }
}
