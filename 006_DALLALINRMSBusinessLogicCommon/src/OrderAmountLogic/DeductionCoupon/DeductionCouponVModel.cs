using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;

/// <summary>
/// 抵扣券（菜品券、代金券）：券设置（mem_deduction_coupon）与使用规则说明
/// </summary>
public class DeductionCouponVModel : MemDeductionCouponInfo
{
    /// <summary>
    /// 使用规则说明（取自基础配置）
    /// </summary>
    public string UseRuleDescription { get; set; }

    /// <summary>
    /// 基础配置（面额、实收金额；券设置表中的 JSON 读入为对象）
    /// </summary>
    [SqlSugar.SugarColumn(IsIgnore = true)]
    public new DeductionCouponBasicConfigVModel BasicConfig { get; set; }
}
