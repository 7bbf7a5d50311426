/*
 * Parses FeeRule lazily into a service fee plan.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;

using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class OrderFeeData
{
    /// <summary>
    /// 服务费方案（由 FeeRule 解析；没有或无法解析时为 null）
    /// </summary>
    [JsonIgnore]
    public ServiceFeePlanVModel FeeRuleVm
    {
        get
        {
            // A failed parse or json null leaves the cache null, so parsing is tried again on the
            // next read. A later change to FeeRule is not picked up once a plan is cached.
            if (_feeRuleVm == null && !string.IsNullOrWhiteSpace(FeeRule))
            {
                try
                {
                    _feeRuleVm = JsonConvert.DeserializeObject<ServiceFeePlanVModel>(FeeRule);
                }
                catch (JsonException)
                {
                    _feeRuleVm = null;
                }
            }
            return _feeRuleVm;
        }
    }

    private ServiceFeePlanVModel _feeRuleVm;
}
