namespace DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;

/// <summary>
/// 叫号状态
/// <para>No part of the program names a member of this enum: values travel as numbers only.</para>
/// </summary>
public enum CallNumberStatus
{
}
