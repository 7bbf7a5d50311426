using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 菜品行的拼菜标记（菜品 cohere_flag：0 普通 1 拼菜主菜 2 拼菜子菜，与套餐标记同序）
/// </summary>
public enum OrderDishCohereFlag
{
    /// <summary>
    /// 普通菜品
    /// </summary>
    [Description("普通菜品")]
    None = 0,

    /// <summary>
    /// 拼菜主菜
    /// </summary>
    [Description("拼菜主菜")]
    Cohere = 1,

    /// <summary>
    /// 拼菜子菜
    /// </summary>
    [Description("拼菜子菜")]
    CohereItem = 2,

    /// <summary>
    /// 同 Cohere
    /// </summary>
    [Description("拼菜主菜")]
    IsCohere = Cohere,

    /// <summary>
    /// 同 Cohere
    /// </summary>
    [Description("拼菜主菜")]
    Yes = Cohere,

    /// <summary>
    /// 同 Cohere
    /// </summary>
    [Description("拼菜主菜")]
    聚合菜 = Cohere,

    /// <summary>
    /// 同 Cohere
    /// </summary>
    [Description("拼菜主菜")]
    JointPackage = Cohere,

    /// <summary>
    /// 同 CohereItem
    /// </summary>
    [Description("拼菜子菜")]
    CohereDish = CohereItem,

    /// <summary>
    /// 同 CohereItem
    /// </summary>
    [Description("拼菜子菜")]
    Child = CohereItem,

    /// <summary>
    /// 同 CohereItem
    /// </summary>
    [Description("拼菜子菜")]
    子项 = CohereItem,

    /// <summary>
    /// 同 CohereItem
    /// </summary>
    [Description("拼菜子菜")]
    Append = CohereItem,

    /// <summary>
    /// 同 CohereItem
    /// </summary>
    [Description("拼菜子菜")]
    Passed = CohereItem,

    /// <summary>
    /// 同 CohereItem
    /// </summary>
    [Description("拼菜子菜")]
    CohereRelationPassivity = CohereItem,

    /// <summary>
    /// 同 CohereItem
    /// </summary>
    [Description("拼菜子菜")]
    NotDiner = CohereItem,
}
