using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行的套餐标记（菜品 package_flag：0 普通菜品 1 套餐主菜 2 套餐子菜）
/// </summary>
public enum OrderDishPackageFlag
{
    /// <summary>
    /// 普通菜品
    /// </summary>
    [Description("普通菜品")]
    None = 0,

    /// <summary>
    /// 套餐主菜
    /// </summary>
    [Description("套餐主菜")]
    Package = 1,

    /// <summary>
    /// 套餐子菜
    /// </summary>
    [Description("套餐子菜")]
    PackageItem = 2,

    /// <summary>
    /// 同 None
    /// </summary>
    [Description("普通菜品")]
    Null = None,

    /// <summary>
    /// 同 None
    /// </summary>
    [Description("普通菜品")]
    正常菜品 = None,

    /// <summary>
    /// 同 Package
    /// </summary>
    [Description("套餐主菜")]
    PackageMain = Package,

    /// <summary>
    /// 同 Package
    /// </summary>
    [Description("套餐主菜")]
    PackageMainDish = Package,

    /// <summary>
    /// 同 Package
    /// </summary>
    [Description("套餐主菜")]
    Main = Package,

    /// <summary>
    /// 同 Package
    /// </summary>
    [Description("套餐主菜")]
    MainDish = Package,

    /// <summary>
    /// 同 Package
    /// </summary>
    [Description("套餐主菜")]
    PackageDishParent = Package,

    /// <summary>
    /// 同 Package
    /// </summary>
    [Description("套餐主菜")]
    TemporaryPackageDish = Package,

    /// <summary>
    /// 同 Package
    /// </summary>
    [Description("套餐主菜")]
    Yes = Package,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    PackageDish = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    PackageChildren = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    PackageChoose = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    PackageDetail = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    Child = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    Sub = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    PackageItemChild = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    StandardPackageDish = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    包含菜 = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    套餐子菜 = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    Passed = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    Bag = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    Second = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    Appendage = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    DisplayDish = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    YuanPackagePassivity = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    SetMealProject = PackageItem,

    /// <summary>
    /// 同 PackageItem
    /// </summary>
    [Description("套餐子菜")]
    PortionOrigin = PackageItem,
}
