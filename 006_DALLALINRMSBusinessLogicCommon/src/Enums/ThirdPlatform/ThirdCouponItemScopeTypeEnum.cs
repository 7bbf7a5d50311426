using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方团购券适用菜品范围方式（ThirdCouponTemplateVModel.ScopeConfig.ItemScopeType）
/// </summary>
public enum ThirdCouponItemScopeTypeEnum
{
    /// <summary>
    /// 不限菜品
    /// </summary>
    [Description("不限")]
    All = 0,

    /// <summary>
    /// 固定菜品（DishMapInfos 中的菜品）
    /// </summary>
    [Description("固定菜品")]
    Fixed = 1,
}
