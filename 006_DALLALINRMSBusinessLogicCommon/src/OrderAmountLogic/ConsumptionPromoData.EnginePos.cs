using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class ConsumptionPromoData
{
    /// <summary>
    /// 优惠名称（按优惠编码）
    /// </summary>
    [JsonIgnore]
    public string PromoName => ConsumptionLogic.GetPromoName(PromoCode);
}
