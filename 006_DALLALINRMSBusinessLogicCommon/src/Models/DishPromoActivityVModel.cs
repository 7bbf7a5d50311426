using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 菜品参与的促销活动（点菜页活动标签与活动分类）
/// </summary>
public class DishPromoActivityVModel
{
    /// <summary>
    /// 活动Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 活动名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 活动类型
    /// </summary>
    public PromotionCode PromoCode { get; set; }
}
