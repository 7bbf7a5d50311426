namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;

/// <summary>
/// 单菜特价活动
/// </summary>
public class PromoActivitySpecialVModel : PromoBaseActivityDataVModel
{
}
