/*
 * Lists the information items a table card can show, each with a Description label.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 列表桌台架子显示信息功能类型
/// </summary>
public enum OrderTableCardInformationFuncType
{
    [Description("支付状态")]
    PayStatus = 1,
    [Description("人均金额")]
    PerCapitaAmount = 2,
    /// <summary>
    /// Values skip 3: BookStatus is 4, and the later members run one by one up to 13.
    /// </summary>
    [Description("预定状态")]
    BookStatus = 4,
    [Description("上餐状态")]
    DiningStatus = 5,
    [Description("会员等级")]
    MemberLevel = 6,
    [Description("已预结")]
    PrePaid = 7,
    [Description("反结")]
    Reverse = 8,
    [Description("桌台备注")]
    TableRemark = 9,
    [Description("换台信息")]
    Turntable = 10,
    [Description("订金金额")]
    OrderDetail = 11,
    [Description("押金金额")]
    Deposit = 12,
    [Description("未称重")]
    NotWeigh = 13
}
