namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;

/// <summary>
/// 整单满减活动
/// </summary>
public class PromoActivityFullReduceVModel : PromoBaseActivityDataVModel
{
}
