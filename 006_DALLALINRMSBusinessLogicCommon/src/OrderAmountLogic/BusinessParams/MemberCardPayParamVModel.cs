using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 会员卡储值支付参数
/// </summary>
public class MemberCardPayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 支付金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 支付的会员卡（订单登录的会员卡）
    /// </summary>
    public CardVModel Card { get; set; }
}
