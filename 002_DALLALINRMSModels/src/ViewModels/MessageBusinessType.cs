namespace DALLALIN.RMS.Models.ViewModels;

/// <summary>
/// Values run from 1 to 14 with no gaps and no repeats, and each number selects one kind of
/// message. Reusing a number would make two kinds indistinguishable once they are handled as
/// integers.
/// </summary>
public enum MessageBusinessType
{
    /// <summary>
    /// 第三方外卖推送
    /// </summary>
    ThirdTakeoutReceive = 1,
    /// <summary>
    /// 刷新桌台
    /// </summary>
    RefreshTable = 2,
    /// <summary>
    /// 网络状态
    /// </summary>
    NetStatusChanged = 3,
    /// <summary>
    /// 终端刷新最新基础数据缓存
    /// </summary>
    RefreshBasicDataCache = 4,
    /// <summary>
    /// windows终端打印服务打印任务
    /// </summary>
    WinServiePrintTask = 5,
    /// <summary>
    /// pos终端打印服务打印任务
    /// </summary>
    PosPrintTask = 6,
    /// <summary>
    /// 通知消息
    /// </summary>
    NotifyMsg = 7,
    /// <summary>
    /// 本地消息队列订单数据上传
    /// </summary>
    UploadConsumption = 8,
    /// <summary>
    /// 本地消息队列沽清数据上传
    /// </summary>
    UploadSaleout = 9,
    /// <summary>
    /// This member and PlayVoice carry no summary, so their meaning rests on the code that handles
    /// them.
    /// </summary>
    NeedImportWctOrder = 10,
    /// <summary>
    /// 取餐通知
    /// </summary>
    TakeNumberNotify = 11,
    PlayVoice = 12,

    /// <summary>
    /// 订单已提交
    /// </summary>
    OrderSubmitted = 13,
    /// <summary>
    /// 订单已结账
    /// </summary>
    OrderCheckedOut = 14
}
