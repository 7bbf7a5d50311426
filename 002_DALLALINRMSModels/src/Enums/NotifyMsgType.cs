using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 消息类型
/// </summary>
public enum NotifyMsgType
{
    #region 订单消息
    /// <summary>
    /// 外卖订单
    /// </summary>
    [Description("外卖订单")]
    TakeoutOrder  = 1000,
    /// <summary>
    /// 扫码点餐订单
    /// </summary>
    [Description("扫码点餐")]
    WctOrder = 1001,
    [Description("外卖订单")] ThirdPartyOrderNew = TakeoutOrder,
    [Description("扫码点餐")] PendingWorkOrder = WctOrder,
    /// <summary>
    /// 团购订单
    /// </summary>
    [Description("团购订单")]
    GroupOrder = 1002,
    #endregion

    #region 业务消息
    /// <summary>
    /// 门店打印失败
    /// </summary>
    [Description("打印失败")]
    PrintError = 2000,
    /// <summary>
    /// 外卖退款单
    /// </summary>
    [Description("外卖退单")]
    TakeoutCancel = 2001,
    /// <summary>
    /// 支付重复
    /// </summary>
    [Description("重复支付")]
    DuplicatePay = 2002,
    /// <summary>
    /// 退款失败
    /// </summary>
    [Description("退款失败")]
    RefundMoneyError = 2003,
    /// <summary>
    /// 呼叫服务员
    /// </summary>
    [Description("呼叫服务员")]
    CallWaiter = 2004,
    /// <summary>
    /// 同 CallWaiter
    /// </summary>
    [Description("呼叫服务员")]
    WaiterCall = CallWaiter,
    #endregion

    #region 通知消息
    /// <summary>
    /// 门店过期告警
    /// </summary>
    [Description("门店过期告警")]
    ShopExpiredWarn = 3000,
    /// <summary>
    /// 短信额度告警
    /// </summary>
    [Description("短信数量额度告警")]
    SmsQuatoStockWarn = 3001,
    /// <summary>
    /// 第三方外卖额度告警
    /// </summary>
    [Description("三方外卖额度告警")]
    ThridTakeoutQuatoStockWarn = 3002,
    /// <summary>
    /// 小程序增值模块到期告警
    /// </summary>
    [Description("小程序增值模块到期告警")]
    MiniAdvancedModuleExpiredWarn = 3003
    #endregion
}
