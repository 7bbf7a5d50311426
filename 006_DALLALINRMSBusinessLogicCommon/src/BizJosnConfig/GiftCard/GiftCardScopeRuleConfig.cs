namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.GiftCard;

/// <summary>
/// 礼品卡适用范围配置
/// <para>Read from the template JSON; no part of the program reads a member of it yet.</para>
/// </summary>
public class GiftCardScopeRuleConfig
{
}
