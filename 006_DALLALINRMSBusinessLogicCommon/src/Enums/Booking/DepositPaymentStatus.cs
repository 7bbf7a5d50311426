namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 订金收款状态
/// <para>No part of the program names a member of this enum: values travel as numbers only.</para>
/// </summary>
public enum DepositPaymentStatus
{
}
