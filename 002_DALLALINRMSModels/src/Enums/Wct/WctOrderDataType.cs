namespace DALLALIN.RMS.Models.Enums.Wct;

/// <summary>
/// 扫码点餐订单数据类型
/// </summary>
public enum WctOrderDataType
{
    /// <summary>
    /// 未知
    /// </summary>
    Unknow = 0,
    /// <summary>
    /// 仅订单
    /// </summary>
    OnlyOrder = 1,
    /// <summary>
    /// 订单及支付
    /// </summary>
    OrderAndPay = 2,
    /// <summary>
    /// 仅支付
    /// </summary>
    OnlyPay = 3
}
