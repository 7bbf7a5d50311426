namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;

/// <summary>
/// 单品折扣活动
/// </summary>
public class PromoActivityItemDiscountVModel : PromoBaseActivityDataVModel
{
}
