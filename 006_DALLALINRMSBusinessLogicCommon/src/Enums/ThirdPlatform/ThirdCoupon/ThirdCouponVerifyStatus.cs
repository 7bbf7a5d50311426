namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform.ThirdCoupon;

/// <summary>
/// 三方券核销状态
/// <para>No part of the program names a member of this enum: values travel as numbers only.</para>
/// </summary>
public enum ThirdCouponVerifyStatus
{
}
