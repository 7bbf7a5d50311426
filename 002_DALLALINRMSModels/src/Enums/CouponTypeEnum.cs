using DALLALIN.RMS.Enums.Coupon;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 券类型分组（与 CouponType 比较）
/// </summary>
public static class CouponTypeEnum
{
    /// <summary>
    /// 礼品券（生日礼券）
    /// </summary>
    public const CouponType Gift = CouponType.BirthdayGift;
}
