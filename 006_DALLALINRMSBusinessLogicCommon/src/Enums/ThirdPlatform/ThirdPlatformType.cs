using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;

/// <summary>
/// 第三方平台类型
/// </summary>
public enum ThirdPlatformType
{
    /// <summary>
    /// 无
    /// </summary>
    [Description("无")]
    无 = 0,

    /// <summary>
    /// 饿了么
    /// </summary>
    [Description("饿了么")]
    ele = 5,

    /// <summary>
    /// 美团
    /// </summary>
    [Description("美团")]
    Meituan = 6,

    /// <summary>
    /// 抖音
    /// </summary>
    [Description("抖音")]
    douYin = 25,

    /// <summary>
    /// 淘宝闪购
    /// </summary>
    [Description("淘宝闪购")]
    TBSG = 26,

    /// <summary>
    /// 京东
    /// </summary>
    [Description("京东")]
    JD = 27,

    /// <summary>
    /// 拼多多
    /// </summary>
    [Description("拼多多")]
    pdd = 28,

    /// <summary>
    /// 自有平台
    /// </summary>
    [Description("自有平台")]
    RMSThird = 29,

    /// <summary>
    /// 饿了么多券
    /// </summary>
    [Description("饿了么多券")]
    ElemeMulCoupon = 30,

    /// <summary>
    /// 美团多券
    /// </summary>
    [Description("美团多券")]
    MtMultipleCoupon = 31,

    /// <summary>
    /// 抖音多券
    /// </summary>
    [Description("抖音多券")]
    DouYinMulCoupon = 32,

    /// <summary>
    /// 抖音生活服务券
    /// </summary>
    [Description("抖音生活服务券")]
    DouYinLifeCoupon = 33,

    /// <summary>
    /// 同 无
    /// </summary>
    [Description("无")]
    NoPlatform = 无,

    /// <summary>
    /// 同 Meituan
    /// </summary>
    [Description("美团")]
    meituan = Meituan,

    /// <summary>
    /// 同 Meituan
    /// </summary>
    [Description("美团")]
    美团 = Meituan,

    /// <summary>
    /// 同 Meituan
    /// </summary>
    [Description("美团")]
    美团外卖 = Meituan,

    /// <summary>
    /// 同 TBSG
    /// </summary>
    [Description("淘宝闪购")]
    淘宝闪购 = TBSG,
}
