/*
 * Previews one order's service fee from a plan without adding it. The plan's PricingType chooses
 * between a fixed amount and a sum over the bound dishes, and any other type gives zero.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class ConsumptionLogic
{
    /// <summary>
    /// 服务费方案计价方式：绑定菜品
    /// </summary>
    private const int ServiceFeePricingByDish = 1;

    /// <summary>
    /// 服务费方案计价方式：固定金额
    /// </summary>
    private const int ServiceFeePricingFixed = 2;

    /// <summary>
    /// 按服务费方案计算订单的服务费（预览，不加入订单）：固定金额方案为方案金额；
    /// 绑定菜品方案为订单中方案明细所列菜品（明细指定规格时只算该规格）已下单未退部分的实收金额合计
    /// </summary>
    /// <param name="orderId">订单Id</param>
    /// <param name="plan">服务费方案</param>
    public decimal CalcServiceFee(long orderId, ServiceFeePlanVModel plan)
    {
        if (plan?.ServiceFeePlan == null)
        {
            return 0m;
        }
        switch (plan.ServiceFeePlan.PricingType)
        {
            case ServiceFeePricingFixed:
                return plan.ServiceFeePlan.ServiceFeeAmount;
            case ServiceFeePricingByDish:
                // Details without a positive DataId are ignored; if none remain the fee is 0.
                var details = (plan.Details ?? new()).Where(t => t.DataId > 0).ToList();
                if (details.Count == 0)
                {
                    return 0m;
                }
                // Only this order's placed, unreturned items count, and a detail with SpecId <= 0
                // matches every spec. Example: two matching dishes with TotalActualAmount 18 and
                // 22 give 40.
                return OrderItems
                    .Where(t => t.OrderId == orderId && !t.IsShopCart && t.IsReturn == 0)
                    .Where(t => details.Any(d => d.DataId == t.ItemId && (d.SpecId <= 0 || d.SpecId == t.SpecId)))
                    .Sum(t => t.TotalActualAmount);
            default:
                return 0m;
        }
    }
}
