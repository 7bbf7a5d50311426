using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 快餐号码牌类型（订单、消费单 brand_no_type：0 无 1 呼叫器/号码牌 2 小票号码（多号） 3 桌台卡号）
/// </summary>
public enum SnackBrandNoType
{
    /// <summary>
    /// 无（取消号码牌）
    /// </summary>
    [Description("无")]
    Remove = 0,

    /// <summary>
    /// 号码牌
    /// </summary>
    [Description("号码牌")]
    Normal = 1,

    /// <summary>
    /// 多号码（一单多个号码牌，逗号分隔）
    /// </summary>
    [Description("多号码")]
    MultipleNumber = 2,

    /// <summary>
    /// 桌台
    /// </summary>
    [Description("桌台")]
    DiningTable = 3,
}
