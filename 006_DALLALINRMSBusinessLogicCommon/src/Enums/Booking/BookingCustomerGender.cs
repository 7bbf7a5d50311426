using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

/// <summary>
/// 预订客人性别（1 先生 2 女士）
/// </summary>
public enum BookingCustomerGender
{
    /// <summary>
    /// 先生
    /// </summary>
    [Description("先生")]
    Men = 1,
}
