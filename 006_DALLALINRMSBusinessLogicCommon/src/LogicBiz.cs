/*
 * Holds shared business helpers. This part turns a stored payment account type number into its
 * display name.
 */
using System.ComponentModel;

using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models;

namespace DALLALIN.RMS.BusinessLogicCommon;

/// <summary>
/// 业务逻辑公共方法
/// </summary>
public static partial class LogicBiz
{
    /// <summary>
    /// 支付子方式名称：按支付账户类型（OnlinePaymentAccountType 的值）取其描述；
    /// 不是已定义的账户类型，或为“无”时返回空字符串，由调用方改用支付方式名称
    /// </summary>
    public static string SetPaymentAccountTypeName(long paymentAccountType)
    {
        // Values outside the int range are rejected before the cast, so the narrowing cast cannot
        // turn them into a member that looks valid.
        if (paymentAccountType < int.MinValue || paymentAccountType > int.MaxValue) return string.Empty;
        var accountType = (OnlinePaymentAccountType)paymentAccountType;
        // Both None and undefined values give an empty string, which tells the caller to use the
        // payment method name instead.
        if (accountType == OnlinePaymentAccountType.None || !Enum.IsDefined(typeof(OnlinePaymentAccountType), accountType))
        {
            return string.Empty;
        }
        return accountType.GetDescription();
    }
}
