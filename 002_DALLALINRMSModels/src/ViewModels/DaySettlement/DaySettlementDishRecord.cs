namespace DALLALIN.RMS.Models.ViewModels.DaySettlement;

/// <summary>
/// Flat dish row that the settlement summaries group by big type, type, department, dish and spec
/// name.
/// </summary>
public class DaySettlementDishRecord
{
    /// <summary>
    /// 菜名
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 规格名
    /// </summary>
    public string SpecName { get; set; }
    
    /// <summary>
    /// 单位名称
    /// </summary>
    public string UnitName { get; set; }
        
    /// <summary>
    /// 账单单位名称
    /// </summary>
    public string OrderUnitName { get; set; }
    
    /// <summary>
    /// 大类名称
    /// </summary>
    public string BigDishTypeName { get; set; }
    
    /// <summary>
    /// 品类名称
    /// </summary>
    public string DishTypeName { get; set; }
    
    /// <summary>
    /// 出品部门名称
    /// </summary>
    public string DepartmentName { get; set; }
    
    /// <summary>
    /// 优惠金额
    /// </summary>
    public decimal PromoAmount { get; set; }
    
    /// <summary>
    /// 退菜数量
    /// </summary>
    public decimal ReturnCount { get; set; }

    /// <summary>
    /// 退菜金额
    /// </summary>
    public decimal ReturnAmount { get; set; }
    
    /// <summary>
    /// 赠送数量
    /// </summary>
    public decimal GiftCount { get; set; }
    
    /// <summary>
    /// 赠送金额
    /// </summary>
    public decimal GiftAmount { get; set; }
    
    /// <summary>
    /// 套菜标识
    /// </summary>
    public int PackageFlag { get; set; }
    
    /// <summary>
    /// 原价
    /// </summary>
    public decimal OriginAmount { get; set; }
    
    /// <summary>
    /// 总数量
    /// </summary>
    public decimal DishCount { get; set; }
    
    /// <summary>
    /// 实收金额
    /// </summary>
    public decimal IncomeAmount { get; set; }
    
    /// <summary>
    /// 实收服务费
    /// </summary>
    public decimal ServiceIncome { get; set; }
}
