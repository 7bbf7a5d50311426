using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

/// <summary>
/// 实体卡售卡状态
/// </summary>
public enum CardSalesStatus
{
    /// <summary>
    /// 未销售
    /// </summary>
    [Description("未销售")]
    UnSold = 1,

    /// <summary>
    /// 已销售
    /// </summary>
    [Description("已销售")]
    Sold = 2,

    /// <summary>
    /// 已销卡
    /// </summary>
    [Description("已销卡")]
    Deleted = 3,

    /// <summary>
    /// 待售
    /// </summary>
    [Description("待售")]
    SalePending = 4,

    /// <summary>
    /// 已制卡待激活
    /// </summary>
    [Description("已制卡")]
    CardPresent = 5,

    /// <summary>
    /// 同 UnSold
    /// </summary>
    [Description("未销售")]
    未销售 = UnSold,

    /// <summary>
    /// 同 UnSold
    /// </summary>
    [Description("未销售")]
    NotSale = UnSold,

    /// <summary>
    /// 同 SalePending（可售卡：实体卡页对待售的卡给出售卡，售卡弹窗据此按售卡办理）
    /// </summary>
    [Description("待售")]
    BuyCard = SalePending,

    /// <summary>
    /// 同 Sold
    /// </summary>
    [Description("已销售")]
    已销售 = Sold,

    /// <summary>
    /// 同 Sold（已激活）
    /// </summary>
    [Description("已销售")]
    Actived = Sold,

    /// <summary>
    /// 同 Deleted
    /// </summary>
    [Description("已销卡")]
    已销卡 = Deleted,
}
