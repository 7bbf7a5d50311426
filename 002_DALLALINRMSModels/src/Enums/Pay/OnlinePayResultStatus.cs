/*
 * Names online payment outcomes. Zero is the default and means failure.
 */
namespace DALLALIN.RMS.Models.Enums.Pay;

/// <summary>
/// 联机支付结果
/// </summary>
public enum OnlinePayResultStatus
{
    Fail = 0,
    Success = 1,
    Retring = 2,
    IDCError = 3,
    NetError = 4,
}
