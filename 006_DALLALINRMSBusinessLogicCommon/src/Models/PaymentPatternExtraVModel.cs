namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 支付记录上保存的支付方式规则快照
/// </summary>
public class PaymentPatternExtraVModel
{
    /// <summary>
    /// 开票规则
    /// </summary>
    public int InvoiceRule { get; set; }

    /// <summary>
    /// 会员赠送金支付收入规则
    /// </summary>
    public int MemberGifPayIncomeRule { get; set; }

    /// <summary>
    /// 实收比例
    /// </summary>
    public decimal RealIncomeRatio { get; set; }

    /// <summary>
    /// 实收规则
    /// </summary>
    public int RealIncomeRule { get; set; }

    /// <summary>
    /// 是否允许积分
    /// </summary>
    public int IsAllowScore { get; set; }

    /// <summary>
    /// 是否允许开钱箱
    /// </summary>
    public int IsAllowCashbox { get; set; }
}
