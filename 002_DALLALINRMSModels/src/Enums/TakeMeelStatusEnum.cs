using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 取餐单列表的取餐状态筛选（TakeNumberListParamModel.TakeMeelStatusItems 的取值，可多选）
/// </summary>
public enum TakeMeelStatusEnum
{
    /// <summary>
    /// 未取餐（未核销）
    /// </summary>
    [Description("未取餐")]
    未取餐 = 1,

    /// <summary>
    /// 已取餐（已核销）
    /// </summary>
    [Description("已取餐")]
    已取餐 = 2,

    /// <summary>
    /// 已叫号（未取餐）
    /// </summary>
    [Description("已叫号")]
    已叫号 = 3,

    /// <summary>
    /// 叫过号
    /// </summary>
    [Description("叫过号")]
    叫过号 = 4,

    /// <summary>
    /// 正在制作：取餐号仍在出餐队列（未取餐）
    /// </summary>
    [Description("正在制作")]
    正在制作 = 未取餐,
}
