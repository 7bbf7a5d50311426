using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方团购券类型（ThirdCouponTemplateVModel.ThirdCouponType）
/// </summary>
public enum ThirdCouponTypeEnum
{
    /// <summary>
    /// 代金券
    /// </summary>
    [Description("代金券")]
    CashCoupon = 1,

    /// <summary>
    /// 菜品券
    /// </summary>
    [Description("菜品券")]
    DishCoupon = 2,
}
