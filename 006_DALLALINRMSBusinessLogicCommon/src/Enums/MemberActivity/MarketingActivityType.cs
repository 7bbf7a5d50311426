namespace DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;

/// <summary>
/// 营销活动类型
/// <para>No part of the program names a member of this enum: values travel as numbers only.</para>
/// </summary>
public enum MarketingActivityType
{
}
