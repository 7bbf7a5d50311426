/*
 * Lists the payment categories shown as icons on the checkout page. Each member reuses a
 * PaymentPatternType value, so a cast between the two enums keeps the meaning.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 结账页支付图标的支付类别，值同 PaymentPatternType
/// </summary>
public enum PaymentType
{
    [Description("现金")]
    CASH = PaymentPatternType.Cash,

    [Description("银行卡")]
    BANKCARD = PaymentPatternType.BankCard,

    [Description("挂账")]
    CREDIT = PaymentPatternType.CreditPay,

    [Description("会员卡")]
    MEMBER = PaymentPatternType.MemberStoreValue,

    [Description("订金")]
    DEPOSIT = PaymentPatternType.DepositPay,

    [Description("自定义")]
    CUSTOM = PaymentPatternType.Other,

    [Description("代金券")]
    VOUCHER = PaymentPatternType.Voucher,

    /// <summary>
    /// THIRDPARTY and SALARY borrow the value of one specific pattern each, so that pattern is what
    /// a cast produces.
    /// </summary>
    [Description("第三方")]
    THIRDPARTY = PaymentPatternType.MeiTuan,

    [Description("储值挂账")]
    BALANCE = PaymentPatternType.StoredCredit,

    [Description("员工餐")]
    SALARY = PaymentPatternType.Free,

    [Description("券")]
    TICKET = PaymentPatternType.Coupons,
}
