using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 三方外卖订单操作类型
/// </summary>
public enum ThirdTakeoutOperationType
{
    /// <summary>
    /// 接单
    /// </summary>
    [Description("接单")]
    接单 = 1,

    /// <summary>
    /// 拒单
    /// </summary>
    [Description("拒单")]
    拒单 = 2,

    /// <summary>
    /// 下单制作
    /// </summary>
    [Description("下单制作")]
    下单制作 = 3,

    /// <summary>
    /// 制作完成
    /// </summary>
    [Description("制作完成")]
    制作完成 = 4,

    /// <summary>
    /// 出餐
    /// </summary>
    [Description("出餐")]
    出餐 = 5,

    /// <summary>
    /// 开始配送
    /// </summary>
    [Description("开始配送")]
    开始配送 = 6,

    /// <summary>
    /// 配送完成
    /// </summary>
    [Description("配送完成")]
    配送完成 = 7,

    /// <summary>
    /// 完结订单
    /// </summary>
    [Description("完结订单")]
    完结订单 = 8,

    /// <summary>
    /// 同意退单
    /// </summary>
    [Description("同意退单")]
    同意退单 = 9,

    /// <summary>
    /// 拒绝退单
    /// </summary>
    [Description("拒绝退单")]
    拒绝退单 = 10,

    /// <summary>
    /// 作废
    /// </summary>
    [Description("作废")]
    作废 = 11,
}
