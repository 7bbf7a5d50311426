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
    OrderCheckedOut = 14,
    PosUpdate_PrinterErrorUseBackup = 15, // 打印机异常，通知 POS 改用备用打印机（Data：打印机终端 id 列表 JSON）
    OLMenuImageChanged = 16, // 线上菜单图片已变更
    IMPROT_ORDER = 17, // 通知终端导入扫码点餐订单
    MQTT_NETWORK = 18, // MQTT 网络状态
    RefreshNotice = 19, // 刷新通知消息
    PrintReceipt = 20, // 立即执行打印任务
    ClearCache = 21, // 清除缓存
    RecoverHCCash = 22, // 上传订单数据
    RecoverTestCash = 23, // 上传沽清/单据数据
    NumberCalled = 24, // 叫号通知
    Qrdrtc = 25, // 订单变更：播放语音
    Mdrtc = 26, // 订单变更：订单状态更新
    ThirdTakeoutOrder = 27, // 第三方外卖订单

    // POS 本地消息（LocalData.LocalMessage 发送、LocalData.HandleMsg 处理）使用的名称，与本地服务（TcpServerHostTask）收发的值相同
    LOCAL_TAKEOUT_ORDER_CHANGED = ThirdTakeoutOrder, // 外卖订单变更（ThirdTakeoutSyncTask 广播）
    LOCAL_POS_TABLE_REFRESH = RefreshTable, // 刷新桌台
    LOCAL_NET_STATE = MQTT_NETWORK, // 网络状态（Data："1" 正常，"0" 断开）
    LOCAL_CLEAR_CACHE = ClearCache, // 清除缓存
    LOCAL_CUSTOMER_PRINT_ONLY = PrintReceipt, // 本地服务立即执行打印任务
    LOCAL_MANUL_PRINT = PosPrintTask, // POS 终端执行打印任务（Data：终端 id 列表 JSON）
    LOCAL_NEW_SERVICE_NOTIFY = RefreshNotice, // 有新通知消息
    LOCAL_NEW_WCT_ORDER = NeedImportWctOrder, // 需要导入扫码点餐订单
    LOCAL_UPLOAD_CONSUMPTION = RecoverHCCash, // 上传订单数据
    LOCAL_UPLOAD_SALEOUT = RecoverTestCash, // 上传沽清/单据数据
    LOCAL_TAKE_NUMBER_NOTIFY = NumberCalled, // 叫号通知
    LOCAL_TAKE_NUMBER_PLAY_VOICE = PlayVoice, // 播放语音
    LOCAL_ORDER_SUBMITTED = OrderSubmitted, // 订单已提交
    LOCAL_ORDER_CHECKED_OUT = OrderCheckedOut, // 订单已结账
    OrderDish = OrderSubmitted, // 下单（MPOS 下单后通知各终端）
    AlreadyCheckOutConsumption = OrderCheckedOut, // 消费单已结账（MPOS 结账后通知各终端）
}
