using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 门店点餐模式（ShopSystemConfigVModel.OrderingMode：1 正餐 2 快餐 3 正餐+快餐）
/// </summary>
public enum OrderingMode
{
    /// <summary>
    /// 正餐
    /// </summary>
    [Description("正餐")]
    DinnerOrdering = 1,

    /// <summary>
    /// 快餐
    /// </summary>
    [Description("快餐")]
    QuickOrdering = 2,

    /// <summary>
    /// 正餐+快餐
    /// </summary>
    [Description("正餐+快餐")]
    MixedOrdering = 3,
}
