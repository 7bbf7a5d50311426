using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 团购券支付扩展信息（团购券支付记录 BusinessExtra 列的 json）
/// </summary>
public class ThirdGroupCouponPayExtraVModel
{
    /// <summary>
    /// 团购券模板
    /// </summary>
    public ThirdCouponTemplateVModel CouponInfo { get; set; }

    /// <summary>
    /// 可用张数
    /// </summary>
    public int AvailableNum { get; set; }

    /// <summary>
    /// 使用张数（0 表示不能抵扣）
    /// </summary>
    public int UsedCouponNum { get; set; }

    /// <summary>
    /// 不能抵扣的原因
    /// </summary>
    public string NoDeductionMsg { get; set; }
}
