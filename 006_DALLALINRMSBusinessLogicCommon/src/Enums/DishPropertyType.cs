using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品属性（菜品 dish_property：1 单品 11 规格单品 21 起为套餐）
/// </summary>
public enum DishPropertyType
{
    /// <summary>
    /// 单品
    /// </summary>
    [Description("单品")]
    Normal = 1,

    /// <summary>
    /// 规格单品（单品的上界：单品与规格单品）
    /// </summary>
    [Description("规格单品")]
    OptionalDish = 11,

    /// <summary>
    /// 套餐（从此值起均为套餐）
    /// </summary>
    [Description("套餐")]
    CustomizePackage = 21,

    /// <summary>
    /// 宴席套餐（无处用到数值，接在规格套餐 23 之后）
    /// </summary>
    [Description("宴席套餐")]
    BanquetPackage = 24,

    /// <summary>
    /// 临时套餐（无处用到数值，顺序接续）
    /// </summary>
    [Description("临时套餐")]
    TempPackage = 25,

    /// <summary>
    /// 团购券菜品（无处用到数值，顺序接续）
    /// </summary>
    [Description("团购券菜品")]
    Coupon = 26,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    NormalDish = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    Common = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    StandardDish = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    单菜 = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    实物菜 = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    方案 = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    产品 = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    整品 = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    标品 = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    Weighing = Normal,

    /// <summary>
    /// 同 Normal
    /// </summary>
    [Description("单品")]
    Goods = Normal,

    /// <summary>
    /// 同 OptionalDish
    /// </summary>
    [Description("规格单品")]
    单品推荐 = OptionalDish,

    /// <summary>
    /// 同 OptionalDish
    /// </summary>
    [Description("规格单品")]
    AccompanyingDishesMarinateable = OptionalDish,

    /// <summary>
    /// 同 CustomizePackage
    /// </summary>
    [Description("套餐")]
    Package = CustomizePackage,

    /// <summary>
    /// 同 CustomizePackage
    /// </summary>
    [Description("套餐")]
    套餐 = CustomizePackage,

    /// <summary>
    /// 同 BanquetPackage
    /// </summary>
    [Description("宴席套餐")]
    Banquet = BanquetPackage,

    /// <summary>
    /// 同 BanquetPackage
    /// </summary>
    [Description("宴席套餐")]
    宴席套餐 = BanquetPackage,

    /// <summary>
    /// 同 TempPackage
    /// </summary>
    [Description("临时套餐")]
    TemporaryPackage = TempPackage,

    /// <summary>
    /// 同 TempPackage
    /// </summary>
    [Description("临时套餐")]
    临时套餐 = TempPackage,
}
