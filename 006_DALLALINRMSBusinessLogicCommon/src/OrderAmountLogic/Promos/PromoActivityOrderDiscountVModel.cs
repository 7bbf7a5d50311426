namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;

/// <summary>
/// 整单满折活动
/// </summary>
public class PromoActivityOrderDiscountVModel : PromoBaseActivityDataVModel
{
}
