using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单列表按状态筛选（值与 DiningOrderStatus 对应；全部为 0）
/// </summary>
public enum FilterConsumpotionOrderStatus
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    All = 0,

    /// <summary>
    /// 待结账
    /// </summary>
    [Description("待结账")]
    TakeOrder = 1,

    /// <summary>
    /// 已结账
    /// </summary>
    [Description("已结账")]
    ClearPaid = 99,

    /// <summary>
    /// 已关闭
    /// </summary>
    [Description("已关闭")]
    Cancel = 101,

    /// <summary>
    /// 已退单
    /// </summary>
    [Description("已退单")]
    BackOrdered = 102,
}
