namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

/// <summary>
/// 还款订单状态
/// <para>No part of the program names a member of this enum: values travel as numbers only.</para>
/// </summary>
public enum CreditRepaymentOrderStatus
{
}
