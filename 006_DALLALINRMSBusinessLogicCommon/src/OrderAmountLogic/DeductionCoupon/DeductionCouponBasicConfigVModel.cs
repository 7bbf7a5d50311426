using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;

/// <summary>
/// 抵扣券基础配置（mem_deduction_coupon.basic_config）
/// </summary>
[JsonConverter(typeof(DeductionCouponBasicConfigConverter))]
public class DeductionCouponBasicConfigVModel
{
    /// <summary>
    /// 抵扣面额
    /// </summary>
    public decimal FaceValue { get; set; }

    /// <summary>
    /// 实收金额（每张券计入收入的金额）
    /// </summary>
    public decimal CouponCost { get; set; }

    /// <summary>
    /// 使用规则说明
    /// </summary>
    public string UseRuleDescription { get; set; }
}
