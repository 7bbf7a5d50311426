using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 礼品卡支付参数
/// </summary>
public class GiftCardPayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 支付金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 礼品卡
    /// </summary>
    public GiftCardVModel GiftCard { get; set; }
}
