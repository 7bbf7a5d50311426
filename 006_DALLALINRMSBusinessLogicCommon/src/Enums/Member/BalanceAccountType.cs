namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 余额账户类型
/// <para>No part of the program names a member of this enum: values travel as numbers only.</para>
/// </summary>
public enum BalanceAccountType
{
}
