using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 会员积分抵扣参数
/// </summary>
public class MemberScorePayParamVModel : OrderOperateParamVModel
{
    /// <summary>
    /// 抵扣金额
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// 使用的积分
    /// </summary>
    public decimal UsedScore { get; set; }

    /// <summary>
    /// 会员卡（订单登录的会员卡）
    /// </summary>
    public CardVModel Card { get; set; }
}
