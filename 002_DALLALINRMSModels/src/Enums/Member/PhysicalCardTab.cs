using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.Member;

/// <summary>
/// 实体卡tab接口
/// </summary>
public enum PhysicalCardTab
{
    /// <summary>
    /// 销售礼品卡
    /// </summary>
    [Description("销售礼品卡")]
    SaleGiftCard  = 1,
    /// <summary>
    /// 退卡
    /// </summary>
    [Description("退卡")]
    RefundCard ,
    /// <summary>
    /// 换卡
    /// </summary>
    [Description("换卡")]
    ChangeCard ,
    /// <summary>
    /// 卡查询
    /// </summary>
    [Description("卡查询")]
    SearchCard,
    /// <summary>
    /// 同 SaleGiftCard
    /// </summary>
    [Description("销售礼品卡")]
    Store = SaleGiftCard,
}
