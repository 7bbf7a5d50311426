namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 会员等级积分配置
/// <para>Read from the entity JSON column; no part of the program reads a member of it yet.</para>
/// </summary>
public class MemCardLevelScoreConfig
{
}
