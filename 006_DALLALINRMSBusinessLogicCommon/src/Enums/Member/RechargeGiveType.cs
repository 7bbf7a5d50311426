using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 充值赠送类型
/// </summary>
public enum RechargeGiveType
{
    /// <summary>
    /// 余额
    /// </summary>
    [Description("余额")]
    Money = 1,

    /// <summary>
    /// 积分
    /// </summary>
    [Description("积分")]
    Score = 2,

    /// <summary>
    /// 折扣
    /// </summary>
    [Description("折扣")]
    Discount = 3,

    /// <summary>
    /// 卡券
    /// </summary>
    [Description("卡券")]
    Coupon = 4,

    /// <summary>
    /// 同 Money
    /// </summary>
    [Description("余额")]
    GiveMoney = Money,

    /// <summary>
    /// 同 Money
    /// </summary>
    [Description("余额")]
    StoredValueGift = Money,

    /// <summary>
    /// 同 Money
    /// </summary>
    [Description("余额")]
    储值 = Money,

    /// <summary>
    /// 同 Score
    /// </summary>
    [Description("积分")]
    GiveScore = Score,

    /// <summary>
    /// 同 Score
    /// </summary>
    [Description("积分")]
    Integral = Score,

    /// <summary>
    /// 同 Score
    /// </summary>
    [Description("积分")]
    积分 = Score,
}
