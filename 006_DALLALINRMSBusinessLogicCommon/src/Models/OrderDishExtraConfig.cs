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

    /// <summary>
    /// 是否时价菜品（称重时可改价）
    /// </summary>
    public bool IsCurrentPrice { get; set; }

    /// <summary>
    /// 是否允许改价
    /// </summary>
    public bool IsAllowModifyPrice { get; set; }

    /// <summary>
    /// 是否允许手动打折
    /// </summary>
    public bool IsManualDiscount { get; set; }

    /// <summary>
    /// 套餐子菜原价（单份）
    /// </summary>
    public decimal PackageChildOriginPrice { get; set; }
}
