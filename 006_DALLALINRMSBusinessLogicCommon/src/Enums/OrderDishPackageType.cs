using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行的套餐类型（菜品 package_type；无处用到数值，按点套餐的分支顺序编号）
/// </summary>
public enum OrderDishPackageType
{
    /// <summary>
    /// 非套餐
    /// </summary>
    [Description("非套餐")]
    None = 0,

    /// <summary>
    /// 套餐
    /// </summary>
    [Description("套餐")]
    CustomizePackage = 1,

    /// <summary>
    /// 临时套餐
    /// </summary>
    [Description("临时套餐")]
    TempPackage = 2,

    /// <summary>
    /// 宴席套餐
    /// </summary>
    [Description("宴席套餐")]
    BanquetPackage = 3,

    /// <summary>
    /// 单品作套餐子菜
    /// </summary>
    [Description("单品作套餐子菜")]
    ItemAsChildDish = 4,

    /// <summary>
    /// 同 None
    /// </summary>
    [Description("非套餐")]
    Null = None,

    /// <summary>
    /// 同 None
    /// </summary>
    [Description("非套餐")]
    Single = None,

    /// <summary>
    /// 同 TempPackage
    /// </summary>
    [Description("临时套餐")]
    TemporaryPackageDish = TempPackage,

    /// <summary>
    /// 同 BanquetPackage
    /// </summary>
    [Description("宴席套餐")]
    Consume = BanquetPackage,
}
