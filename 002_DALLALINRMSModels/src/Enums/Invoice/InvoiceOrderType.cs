using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Invoice;

/// <summary>
/// 开票订单类型
/// </summary>
public enum InvoiceOrderType
{
    [Description("全部")]
    All = 0,
    /// <summary>
    /// 消费单
    /// </summary>
    [Description("消费单")]
    Consumption = 1,
    /// <summary>
    /// 会员充值
    /// </summary>
    [Description("会员充值")]
    MemberRecharge = 2,
    /// <summary>
    /// 会员礼品卡
    /// </summary>
    [Description("会员礼品卡")]
    MemberGiftCard = 3,
    /// <summary>
    /// 同 Consumption
    /// </summary>
    [Description("消费单")]
    PosOrder = Consumption,
    /// <summary>
    /// 同 MemberRecharge
    /// </summary>
    [Description("会员充值")]
    StoreValueCardRecharge = MemberRecharge,
}
