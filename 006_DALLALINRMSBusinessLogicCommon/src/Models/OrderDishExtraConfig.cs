namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 订单菜品扩展配置
/// </summary>
public class OrderDishExtraConfig
{
    /// <summary>
    /// 套餐金额分摊方式
    /// </summary>
    public int PackageAmountApportionmentType { get; set; }

    /// <summary>
    /// 套餐子菜分摊比例
    /// </summary>
    public decimal PackageSubShareRate { get; set; }
}
