namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 团购券的一次核销或撤销记录（支付记录扩展信息）
/// </summary>
public class GroupCouponTradeExtraInfoVModel
{
    /// <summary>
    /// 交易类型（BizTypeEnum：1核销 2撤销）
    /// </summary>
    public int BizType { get; set; }

    /// <summary>
    /// 核销渠道（团购平台类型值，大于 0 表示经平台核销）
    /// </summary>
    public long VerificationChannelId { get; set; }

    /// <summary>
    /// 交易号
    /// </summary>
    public string TradeNo { get; set; }

    /// <summary>
    /// 交易时间
    /// </summary>
    public DateTime TradeTime { get; set; }

    /// <summary>
    /// 核销（撤销）的券明细
    /// </summary>
    public List<GroupCouponVerfityDetailVModel> Details { get; set; } = new List<GroupCouponVerfityDetailVModel>();
}
