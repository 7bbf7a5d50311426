using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行的一品多吃标记（菜品 multi_flag：0 普通 1 主菜 2 子菜，与套餐标记同序）
/// </summary>
public enum OrderDishMultiFlag
{
    /// <summary>
    /// 普通菜品
    /// </summary>
    [Description("普通菜品")]
    NoMuti = 0,

    /// <summary>
    /// 一品多吃主菜
    /// </summary>
    [Description("一品多吃主菜")]
    Multi = 1,

    /// <summary>
    /// 一品多吃子菜
    /// </summary>
    [Description("一品多吃子菜")]
    MultiItem = 2,

    /// <summary>
    /// 同 NoMuti
    /// </summary>
    [Description("普通菜品")]
    正常菜品 = NoMuti,

    /// <summary>
    /// 同 Multi
    /// </summary>
    [Description("一品多吃主菜")]
    Main = Multi,

    /// <summary>
    /// 同 Multi
    /// </summary>
    [Description("一品多吃主菜")]
    MainDish = Multi,

    /// <summary>
    /// 同 Multi
    /// </summary>
    [Description("一品多吃主菜")]
    Muti = Multi,

    /// <summary>
    /// 同 Multi
    /// </summary>
    [Description("一品多吃主菜")]
    IsMulti = Multi,

    /// <summary>
    /// 同 Multi
    /// </summary>
    [Description("一品多吃主菜")]
    Yes = Multi,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    MultiDish = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    Child = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    ChildDish = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    Sub = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    子项 = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    Append = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    Passed = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    MultiChoose = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    MultiPackagePassivity = MultiItem,

    /// <summary>
    /// 同 MultiItem
    /// </summary>
    [Description("一品多吃子菜")]
    NoParticipate = MultiItem,
}
