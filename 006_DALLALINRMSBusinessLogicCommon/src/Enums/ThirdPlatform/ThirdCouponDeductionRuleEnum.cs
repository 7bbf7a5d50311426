using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方团购券抵扣规则（ThirdCouponTemplateVModel.BasicConfig.DeductionRule；0 为未设置可用菜品）
/// </summary>
public enum ThirdCouponDeductionRuleEnum
{
    /// <summary>
    /// 未设置可用菜品
    /// </summary>
    [Description("未设置")]
    None = 0,

    /// <summary>
    /// 抵扣指定菜品（按菜品价格抵扣）
    /// </summary>
    [Description("指定菜品")]
    FixPrice = 1,
}
