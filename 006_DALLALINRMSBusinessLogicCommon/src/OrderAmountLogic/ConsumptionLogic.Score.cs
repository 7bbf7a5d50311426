/*
 * Converts between member points and a cash deduction under a card level's offset rule, where each
 * share of rule.Score points is worth rule.Amount. MaxCanUseScore sets the cap on points,
 * GetScoreDeductAmount uses that cap to limit a requested use, and GetUsedScoreByAmount works back
 * from an amount to points.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

public partial class ConsumptionLogic
{
    /// <summary>
    /// 积分抵现规则是否可用（启用且每份积分、每份金额都大于 0）
    /// </summary>
    private static bool IsScoreRuleUsable(CardLevelScoreCashOffsetConfig rule) => rule != null && rule.IsEnable && rule.Score > 0 && rule.Amount > 0;

    /// <summary>
    /// 本单最多可用积分：按整份（每 Score 积分）计，不超过会员积分，抵扣金额不超过待付金额（及规则的最高比例）；
    /// 不足最低使用积分时为 0
    /// </summary>
    /// <param name="card">会员卡</param>
    /// <param name="rule">会员等级的积分抵现规则</param>
    public decimal MaxCanUseScore(CardVModel card, CardLevelScoreCashOffsetConfig rule)
    {
        if (card == null || !IsScoreRuleUsable(rule) || card.Score <= 0)
        {
            return 0m;
        }
        var maxAmount = TotalObligationAmount;
        if (rule.MaxDeductRate > 0)
        {
            // Example: 95 due with MaxDeductRate 50 limits the deduction to 47.5.
            maxAmount = Math.Min(maxAmount, TotalObligationAmount * rule.MaxDeductRate / 100m);
        }
        var sharesByAmount = Math.Floor(maxAmount / rule.Amount);
        var sharesByScore = Math.Floor(card.Score / rule.Score);
        // Continuing: with Amount 10 and Score 100 the amount allows floor(4.75) = 4 shares, while
        // 350 card points allow 3, giving 300 points. A result below MinUseScore becomes 0.
        var score = Math.Min(sharesByAmount, sharesByScore) * rule.Score;
        if (score <= 0 || score < rule.MinUseScore)
        {
            return 0m;
        }
        return score;
    }

    /// <summary>
    /// 使用积分可抵扣的金额：积分不超过本单最多可用积分，按整份计
    /// </summary>
    /// <param name="card">会员卡</param>
    /// <param name="useScore">使用的积分</param>
    /// <param name="rule">会员等级的积分抵现规则</param>
    public decimal GetScoreDeductAmount(CardVModel card, decimal useScore, CardLevelScoreCashOffsetConfig rule)
    {
        if (useScore <= 0 || !IsScoreRuleUsable(rule))
        {
            return 0m;
        }
        var score = Math.Min(useScore, MaxCanUseScore(card, rule));
        // Only whole shares pay out: 250 requested points under a 300 cap give floor(2.5) = 2
        // shares, i.e. 20.
        return Math.Floor(score / rule.Score) * rule.Amount;
    }

    /// <summary>
    /// 抵扣金额需要的积分（按整份向上取整）
    /// </summary>
    /// <param name="amount">抵扣金额</param>
    /// <param name="rule">会员等级的积分抵现规则</param>
    public decimal GetUsedScoreByAmount(decimal amount, CardLevelScoreCashOffsetConfig rule)
    {
        if (amount <= 0 || !IsScoreRuleUsable(rule))
        {
            return 0m;
        }
        // Rounds up so the amount is fully covered: 25 at Amount 10 and Score 100 needs 3 shares,
        // 300 points.
        return Math.Ceiling(amount / rule.Amount) * rule.Score;
    }
}
