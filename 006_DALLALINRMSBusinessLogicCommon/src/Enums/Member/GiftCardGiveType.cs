using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 礼品卡充值赠送方式
/// </summary>
public enum GiftCardGiveType
{
    /// <summary>
    /// 赠送金额
    /// </summary>
    [Description("赠送金额")]
    GiveAmount = 1,

    /// <summary>
    /// 按比例赠送
    /// </summary>
    [Description("按比例赠送")]
    GiveRatio = 2,

    /// <summary>
    /// 同 GiveAmount
    /// </summary>
    [Description("赠送金额")]
    GiveMoney = GiveAmount,

    /// <summary>
    /// 同 GiveRatio
    /// </summary>
    [Description("按比例赠送")]
    GiftDiscount = GiveRatio,
}
