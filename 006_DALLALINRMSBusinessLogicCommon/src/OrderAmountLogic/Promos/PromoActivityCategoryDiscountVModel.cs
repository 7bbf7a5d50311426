namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;

/// <summary>
/// 类别折扣活动
/// </summary>
public class PromoActivityCategoryDiscountVModel : PromoBaseActivityDataVModel
{
}
