namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 订金操作类型
/// <para>No part of the program names a member of this enum: values travel as numbers only.</para>
/// </summary>
public enum DepositOperationType
{
}
