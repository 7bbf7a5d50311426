namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 会员卡类型消费规则-消费配置
/// <para>Read from the entity JSON column; no part of the program reads a member of it yet.</para>
/// </summary>
public class MemConsumeRuleConsumeConfig
{
}
