using System.Collections.Generic;

using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon;

/// <summary>
/// 订单核心常量
/// </summary>
public static class CoreConsts
{
    /// <summary>
    /// 需要授权额度校验的手动折扣类优惠码：结账时其中第一条带授权人的优惠需重新授权，
    /// 并按授权人当天的折扣额度校验（与 ConsumptionService.CheckDiscountSpecialPermission 的折扣类优惠一致）
    /// </summary>
    public static readonly HashSet<PromotionCode> SPECIALPERMISSIONPROMOTIONCODE = new HashSet<PromotionCode>
    {
        PromotionCode.ItemManualDiscount,
        PromotionCode.ManualOrderDiscountRate,
        PromotionCode.UserDiscount,
        PromotionCode.UserMultiDiscount,
    };
}
