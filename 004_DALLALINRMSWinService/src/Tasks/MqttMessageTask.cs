/*
 * Keeps one MQTT client connected to a broker whose address and credentials come from a shop API
 * call. It subscribes to two shop topics and dispatches incoming JSON messages by action type to
 * sync, notification, order and forwarded-request handlers. ExecuteAsync waits until the service,
 * database, registration and table-check task are ready. It then starts two unawaited loops:
 * Process reconnects every 30 seconds and DownloadBaseData checks a pending-sync marker every
 * second, while ExecuteAsync itself pings the broker every 5 seconds to publish network state. The
 * static client, settings and timestamps are shared with static publish helpers that push messages
 * to pickup-screen, MPOS and WCT topics.
 */
#pragma warning disable CS0162
using Flurl.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Wct;
using DALLALIN.RMS.BusinessLogicCommon.MQTT;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Json;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.WinService.Cores;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace DALLALIN.RMS.WinService.Tasks;

/// <summary>
/// MQTT消息订阅和处理任务
/// </summary>
public class MqttMessageTask : BackgroundService
{
    /// <summary>
    /// 云端转发请求标记（AsyncLocal，跨越异步传播）
    /// </summary>
    private static readonly AsyncLocal<bool> IsCloudForwardRequestContext = new();

    /// <summary>
    /// 是否是云端转发请求（RMS收到WCT转发的MQTT消息时在处理线程内为true，即使异步）
    /// </summary>
    public static bool IsCloudForwardRequest => IsCloudForwardRequestContext.Value;

    /// <summary>
    /// 最近一次有云端转发请求的时间
    /// </summary>
    private static DateTime LastCloudForwardRequestTime = DateTime.MinValue;

    /// <summary>
    /// 云端转发请求活跃超时时间（秒）
    /// </summary>
    private const int CLOUD_FORWARD_ACTIVE_TIMEOUT_SECONDS = 300;

    /// <summary>
    /// 是否存在活跃的云端转发请求（有请求且未超过超时时间）
    /// </summary>
    public static bool HasActiveCloudForwardRequest
    {
        // DateTime.MinValue means HandleCloudSignal has never run in this process, so no request
        // counts as active. Otherwise a request stays active for 300 seconds after it was last
        // seen.
        get
        {
            if (LastCloudForwardRequestTime == DateTime.MinValue)
            {
                return false;
            }
            // Example: with a last request at 10:00:00, a check at 10:04:59 gives 299 seconds and
            // returns true, while a check at 10:05:01 gives 301 seconds and returns false.
            return (DateTime.Now - LastCloudForwardRequestTime).TotalSeconds <= CLOUD_FORWARD_ACTIVE_TIMEOUT_SECONDS;
        }
    }

    /// <summary>
    /// 是否允许输出云端转发数据包内容日志
    /// </summary>
    private const bool EnableCloudPOSPrintContentLogs = false;

    /// <summary>
    /// 服务停止令牌
    /// </summary>
    private CancellationToken stoppingToken;

    /// <summary>
    /// 凭证获取时间
    /// </summary>
    public static DateTime CredentialsObtainedTime { get; private set; } = DateTime.MinValue;
    /// <summary>
    /// MQTT客户端
    /// </summary>
    private static IMqttClient _mqttClient = null;

    /// <summary>
    /// MQTT连接选项
    /// </summary>
    private static MqttClientOptions _connectOptions = null;

    /// <summary>
    /// Host and Port are set only through UpdateMqttConfigInfo and are read by ConnectProcess to
    /// build the connection options.
    /// </summary>
    public static string Host { get; private set; }
    public static int Port { get; private set; }
    /// <summary>
    /// The credentials are replaced on every connection attempt, because ConnectProcess fetches the
    /// configuration again each time.
    /// </summary>
    public static string UserName { get; private set; }
    public static string Password { get; private set; }
    /// <summary>
    /// Holds the device id, refreshed on every Process cycle and embedded in the MQTT client id.
    /// </summary>
    private static string _clientId = string.Empty;
    private static string _shopCode = string.Empty;
    /// <summary>
    /// Gives the first 10 characters of the shop code as the group topic segment, or an empty
    /// string when no shop code is known. Example: a shop code "ABCDEFGHIJKLMN" yields
    /// "ABCDEFGHIJ". ConnectProcess connects only when the code is exactly 14 characters long, so
    /// by the time OnConnected runs the substring has enough characters.
    /// </summary>
    private static string getTopicClientId
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_shopCode))
            {
                return string.Empty;
            }
            return _shopCode.Substring(0, 10);
        }
    }

    /// <summary>
    /// Records the time of the last successful ping. It starts at MinValue, so the first successful
    /// ping after startup is more than 5 minutes later and also triggers ReconnectSync.
    /// </summary>
    private DateTime lastOnlineTime = DateTime.MinValue;

    /// <summary>
    ///  数据下载基础数据消息标记时间
    /// </summary>
    private static DateTime downloadBaseDataMessageTime = DateTime.MinValue;

    /// <summary>
    /// 连接锁
    /// </summary>
    private static readonly SemaphoreSlim connectLocker = new(1);

    /// <summary>
    /// 同步基础数据标记的锁
    /// </summary>
    private static readonly SemaphoreSlim downloadBaseDataLock = new(1);
    /// <summary>
    /// 取餐叫号推送顺序锁（确保数据库读取、序列化、发送的完整性）
    /// </summary>
    private static readonly SemaphoreSlim takeNumberNotifyLock = new(1);
    /// <summary>
    /// long类型JSON转换器
    /// </summary>
    private static readonly LongJsonConverter longConverter = new();

    /// <summary>
    /// 云端信令请求载体（从远端RMS通过MQTT转发而来）
    /// </summary>
    public class CloudSignal
    {
        /// <summary>
        /// RequestId is placed in both the pull URL and the response URL. RawPayload, when present,
        /// is base64 of UTF-8 JSON for a CloudSignalRequest; when it is empty, HandleCloudSignal
        /// pulls the request over HTTP.
        /// </summary>
        public string RequestId { get; set; }
        public string RawPayload { get; set; }
    }

    /// <summary>
    /// 云端请求的原始数据结构（与 ApiController 的 action 接口参数一致）
    /// </summary>
    public class CloudSignalRequest
    {
        /// <summary>
        /// RawBody is deserialized into the ActionDataModel passed to ApiController. The remaining
        /// properties are copied one by one into the header dictionary that HandleCloudSignal
        /// builds.
        /// </summary>
        public string RawBody { get; set; }
        public string ServiceFlag { get; set; }
        public string MachineName { get; set; }
        public string XVersion { get; set; }
        public string AppSign { get; set; }
        public string UserAgent { get; set; }
        public string OperatorId { get; set; }
        public string TerminalType { get; set; }
        public string SessionId { get; set; }
        public string Ip { get; set; }
        public string DeviceId { get; set; }
        public string HandoverId { get; set; }
        public string AuthUser { get; set; }
        public string AuthPwd { get; set; }
    }

    /// <summary>
    /// 云端转发响应结构（POST 回 WCT）
    /// </summary>
    public class CloudForwardResponse
    {
        /// <summary>
        /// Compressed is true when Data holds base64 of ZSTD-compressed JSON rather than the JSON
        /// text itself.
        /// </summary>
        public bool Compressed { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// Status is taken from the controller result's "status" entry. It becomes 1 for a
        /// MessageException and 2 for any other failure while the request is processed.
        /// </summary>
        public int Status { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// A single static client with a 30-second timeout serves both the pull GET and the response
    /// POST in HandleCloudSignal, so connections are reused across requests.
    /// </summary>
    private static readonly HttpClient _cloudHttpClient = new()
    {
        Timeout = TimeSpan.FromSeconds(30)
    };

    /// <summary>
    /// 更新MQTT配置信息
    /// </summary>
    public static void UpdateMqttConfigInfo(MqttConfigInfoResultVModel mqttConfig)
    {
        // When the API returns no host, the locally configured host (or the built-in default) is
        // used and the port is fixed at 1883, ignoring the port from the API. The user name and
        // password still come from the API result in both branches.
        if (string.IsNullOrWhiteSpace(mqttConfig.host))
        {
            //如果主机为空，那么从本地配置取值
            Host = DataCache.Instance.AppConfig?.MqttHost ?? "broker.example";
            Port = 1883;
        }
        else
        {
            Host = mqttConfig.host;
            Port = mqttConfig.port;
        }
        UserName = mqttConfig.userName;
        Password = mqttConfig.password;
        // Stamped on every successful configuration update, including fallback-host updates; the
        // public getter lets other code see when the credentials were last refreshed.
        CredentialsObtainedTime = DateTime.Now;
    }

    /// <summary>
    /// 执行任务
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Stored in a field because Process and DownloadBaseData take no parameters but must stop
        // when the service stops.
        this.stoppingToken = stoppingToken;
        // The readiness checks run in a fixed order: service permission, then database and shop
        // registration, then the table-check task. Each failed check waits and starts the checks
        // over.
        while (!stoppingToken.IsCancellationRequested)
        {
            if (!await ServiceHelper.CanRun(true).ConfigureAwait(false))
            {
                await Task.Delay(5000, stoppingToken).ConfigureAwait(false);
                continue;
            }
            if (!DbConnectHelper.IsDbOk || !ShopConfig.Instance.IsRegistered)
            {
                await Task.Delay(2000, stoppingToken);
                continue;
            }
            // The table-check task must have initialized first. Only a short 200 ms poll is used
            // here, so the connection starts soon after that task is ready.
            if (!CheckDbConnectionTask.HostTaskIsInit)
            {
                //必须是基础表检测任务已经初始化了，然后运行这个任务
                await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                continue;
            }
            break;
        }
        // Both loops run for the service's lifetime without being awaited. Each catches and logs
        // its own per-iteration errors so one failure does not end the loop.
        _ = Process();
        _ = DownloadBaseData();

        // The heartbeat loop runs every 5 seconds. It ends when the delay throws on cancellation.
        while (!stoppingToken.IsCancellationRequested)
        {
            await PingBroker();
            await Task.Delay(5000, stoppingToken);
        }
    }

    /// <summary>
    /// MQTT连接维护
    /// </summary>
    private async Task Process()
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                try
                {
                    // The shop code and device id are read again on every cycle, so a changed
                    // value is used by the next connection attempt.
                    _shopCode = ShopConfig.Instance.ShopCode;
                    _clientId = WindowsHelper.GetDeviceId();
                    // When a connection attempt is flagged as running but the service may no
                    // longer run, the client is dropped. The continue still passes through the
                    // finally block, so the next check comes 30 seconds later.
                    if (isRunning)
                    {
                        if (!await ServiceHelper.CanRun(true).ConfigureAwait(false))
                        {
                            await DisconnectClient();
                            continue;
                        }
                    }

                    // The client is null after OnDisconnected or after a failed connect, and
                    // either case leads here to a fresh connection attempt.
                    if (!IsMqttConnected)
                    {
                        await ConnectProcess();
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("处理业务错误", ex);
                    // After an error the loop waits 2 seconds here and then a further 30 seconds
                    // in finally, about 32 seconds in total.
                    await Task.Delay(2000, stoppingToken);
                }
            }
            finally
            {
                // This delay runs on every path, including continue and errors, which keeps the
                // reconnect attempts at one per 30 seconds or slower.
                await Task.Delay(30000, stoppingToken);
            }
        }
    }

    /// <summary>
    /// 数据下载基础数据
    /// </summary>
    private async Task DownloadBaseData()
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                try
                {
                    // The continue still reaches the 1-second delay in finally, so a refused run
                    // does not spin the loop.
                    if (!await ServiceHelper.CanRun(true).ConfigureAwait(false))
                    {
                        continue;
                    }
                    // The shared marker is copied under the lock; a non-MinValue value means a
                    // DownloadBasicData message is waiting to be handled.
                    DateTime checkDownloadBaseDataMessageTime = DateTime.MinValue;
                    await downloadBaseDataLock.WaitAsync();
                    try
                    {
                        checkDownloadBaseDataMessageTime = downloadBaseDataMessageTime;
                    }
                    finally
                    {
                        downloadBaseDataLock.Release();
                    }

                    if (checkDownloadBaseDataMessageTime != DateTime.MinValue)
                    {
                        // A single incremental sync covers every message that arrived before the
                        // copy, so a burst of download messages results in one sync.
                        await new SyncDataService().SyncIncrementalData();
                        await downloadBaseDataLock.WaitAsync();
                        try
                        {
                            // Example: the copy is taken at 10:00:00 and the sync runs until
                            // 10:00:05. If a message at 10:00:03 has set the marker to 10:00:03,
                            // that value is later than the copy, the marker is kept, and the next
                            // pass syncs again.
                            if (downloadBaseDataMessageTime <= checkDownloadBaseDataMessageTime)
                            {
                                //如果等于，不等于的话中间收到了新的消息，会再次执行，如果等于那么下载数据没有收到过新的消息。
                                downloadBaseDataMessageTime = DateTime.MinValue;
                            }
                        }
                        finally
                        {
                            downloadBaseDataLock.Release();
                        }

                        // The cache counter and the refresh broadcast run after every sync, even
                        // when the marker was kept for another pass.
                        DataCache.Instance.AddClearCacheTimes();
                        await SendBasicDataRefreshMsg();
                    }
                }
                catch (Exception ex)
                {
                    if (ex is MessageException)
                    {
                        // A MessageException pauses this loop for 20 minutes, then 2 more seconds
                        // and 1 second in finally. The marker stays set, so the sync is retried
                        // after the pause.
                        await Task.Delay(20 * 60 * 1000, stoppingToken);
                    }
                    LogUtil.Error("同步基础数据错误", ex);
                    await Task.Delay(2000, stoppingToken);
                }
            }
            finally
            {
                await Task.Delay(1000, stoppingToken);
            }
        }
    }

    /// <summary>
    /// MQTT连接断开处理
    /// </summary>
    private async Task OnDisconnected(MqttClientDisconnectedEventArgs e)
    {
        // Detaches both handlers and clears the shared client under connectLocker, so
        // IsMqttConnected turns false and the next Process cycle builds a new client.
        try
        {
            LogUtil.Warn("MQ连接断开");
            await connectLocker.WaitAsync();
            if (_mqttClient != null)
            {
                _mqttClient.DisconnectedAsync -= OnDisconnected;
                _mqttClient.ApplicationMessageReceivedAsync -= OnMessageReceived;
            }
            _mqttClient = null;
        }
        catch (Exception) { }
        finally
        { connectLocker.Release(); }
    }

    /// <summary>
    /// 断开MQTT客户端
    /// </summary>
    private async Task DisconnectClient()
    {
        // The null check is repeated after disconnecting because the disconnect can raise
        // DisconnectedAsync, and OnDisconnected may have cleared the field already.
        if (_mqttClient != null)
        {
            try
            {
                await _mqttClient.DisconnectAsync();
            }
            catch { }
            if (_mqttClient != null)
            {
                _mqttClient = null;
            }
        }
    }

    /// <summary>
    /// MQTT连接程序
    /// </summary>
    private async Task ConnectProcess()
    {
        try
        {
            // The isRunning flag skips overlapping attempts. The finally block resets it, so every
            // early return below also clears it.
            if (isRunning)
            {
                LogUtil.Info("连接mqtt正在运行，忽略本次执行");
                return;
            }
            isRunning = true;
            LogUtil.Info("mq尝试连接消息中心.....");
            // The broker settings are fetched from the shop API on every attempt. A null result
            // ends the attempt without touching the current settings.
            var mqttConfig = await new ShopApi().GetMqttConfigInfo();

            if (mqttConfig == null)
            {
                LogUtil.Error("无法获取到mqtt的配置信息");
                return;
            }
            // The static settings are updated before validation, so Host, Port and the credentials
            // reflect the latest API answer even when a check below stops the connection.
            UpdateMqttConfigInfo(mqttConfig);

            if (string.IsNullOrWhiteSpace(_clientId))
            {
                LogUtil.Error("clientId为空，无法启动mq");
                return;
            }
            // Exactly 14 characters are required. The topic segment takes the first 10 of them.
            if (string.IsNullOrWhiteSpace(_shopCode) || _shopCode.Length != 14)
            {
                LogUtil.Error("商家编码错误，无法启动mq");
                return;
            }
            if (Host == null || Port == 0)
            {
                LogUtil.Error("未配置mqtt地址");
                return;
            }
            // Any earlier client is disconnected and dropped before a new instance is created, so
            // only one client object is held in the shared field.
            if (_mqttClient != null)
            {
                try { 
                    await _mqttClient.DisconnectAsync(); 
                }
                catch { }
                if (_mqttClient != null)
                {
                    _mqttClient = null;
                }
            }

            var mqttFactory = new MqttClientFactory();
            // 创建MQTT客户端

            _mqttClient = mqttFactory.CreateMqttClient();
            // Combines the shop code and the device id, for example "rms-pos-client-" followed by
            // the 14-character code, "-" and the device id, so each device of a shop connects with
            // its own id.
            var clientId = $"rms-pos-client-{_shopCode}-{_clientId}";
            // 创建连接选项
            _connectOptions = new MqttClientOptionsBuilder()
                .WithTcpServer(Host, Port) // MQTT服务器地址和端口
                .WithCredentials(UserName, Password) // 用户名和密码
                .WithClientId(clientId)
                .WithProtocolVersion(MqttProtocolVersion.V311)
                .WithKeepAlivePeriod(TimeSpan.FromSeconds(30))
                .Build();

            // Removing before adding guarantees each handler is attached only once to this client
            // instance.
            _mqttClient.ApplicationMessageReceivedAsync -= OnMessageReceived;
            _mqttClient.ApplicationMessageReceivedAsync += OnMessageReceived;

            _mqttClient.DisconnectedAsync -= OnDisconnected;
            _mqttClient.DisconnectedAsync += OnDisconnected;

            _mqttClient.ConnectedAsync -= OnConnected;
            _mqttClient.ConnectedAsync += OnConnected;

            // WaitAsync stops waiting after 30 seconds and throws TimeoutException. The catch
            // below then clears the client, so the next Process cycle tries again.
            await _mqttClient.ConnectAsync(_connectOptions).WaitAsync(TimeSpan.FromSeconds(30)) ;
        }
        catch (Exception ex)
        {
            // Clearing the client after any failure makes IsMqttConnected false for the next
            // cycle.
            _mqttClient = null;
            LogUtil.Error("消息中心连接异常", ex);
        }
        finally
        { isRunning = false; }
    }

    /// <summary>
    /// 是否正在运行
    /// </summary>
    private bool isRunning = false;

    /// <summary>
    /// 连接成功后订阅MQTT主题
    /// </summary>
    private async Task OnConnected(MqttClientConnectedEventArgs arg)
    {
        LogUtil.Info("连接消息中心成功.....");

        // Both subscriptions use QoS 2. For shop code "ABCDEFGHIJKLMN", the first covers
        // "notify/rmsx/ABCDEFGHIJ" and the second covers "notify/rmsx/ABCDEFGHIJ/ABCDEFGHIJKLMN".
        string sendTopic = $"notify/rmsx/{getTopicClientId}/{_shopCode}";// 订阅的主题
        // 订阅
        await _mqttClient.SubscribeAsync(new MqttTopicFilterBuilder()
            .WithTopic($"notify/rmsx/{getTopicClientId}")
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce) // QoS级别
            .Build());

        await _mqttClient.SubscribeAsync(new MqttTopicFilterBuilder()
                .WithTopic(sendTopic)
                .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce) // QoS级别
                .Build());
    }


    /// <summary>
    /// 主题消息处理
    /// </summary>
    private async Task OnMessageReceived(MqttApplicationMessageReceivedEventArgs e)
    {
        LogUtil.Info("收到消息:" + e.ApplicationMessage.Topic);
        try
        {
            // The payload is decoded as UTF-8 JSON into MqttMsgData, and its At field selects the
            // handling branch.
            string message = Encoding.UTF8.GetString(e.ApplicationMessage.Payload);
            try
            {
                var messageInfo = JsonConvert.DeserializeObject<MqttMsgData>(message);
                switch (messageInfo.At)
                {
                    // This branch only stamps the marker under the lock. The DownloadBaseData loop
                    // performs the sync within about a second, and repeated messages merge into
                    // one run.
                    case MqttMsgActionType.DownloadBasicData:
                        await downloadBaseDataLock.WaitAsync();
                        try
                        {
                            downloadBaseDataMessageTime = RMSDateTime.Now;
                        }
                        finally
                        {
                            downloadBaseDataLock.Release();
                        }
                        break;
                    case MqttMsgActionType.WctOrderSyncToRms:
                        // Releases one slot of the third-party takeout sync and tells the TCP
                        // clients to import orders.
                        ThirdTakeoutSyncTask.SetSemaphoreCount(1);
                        TcpServerHostTask.BroadcastSystemMessage(new InteralMessageDataVModel()
                        {
                            BizType = MessageBusinessType.IMPROT_ORDER
                        });
                        break;
                    case MqttMsgActionType.WctCouponChangeSyncToRms:
                        // An empty Msg is skipped. Otherwise Msg is JSON carrying the TradeNo to
                        // reconcile.
                        if (messageInfo.Msg.IsNullOrWhiteSpace())
                        {
                            break;
                        }
                        var notifymodel = JsonConvert.DeserializeObject <MqttThirdCouponReconciliationChangeModel>(messageInfo.Msg);
                        await ConsumptionService.ThirdCouponReconciliation(notifymodel.TradeNo);
                        break;
                    case MqttMsgActionType.TakeNumberWoman:

                        if (messageInfo.Msg.IsNullOrWhiteSpace())
                        {
                            break;
                        }
                        // The raw Msg text goes to NotifyMsgService, and the TCP clients are then
                        // asked to refresh their notifications.
                        NotifyMsgService.ReceiveNewNotifyMsgByMQTT(messageInfo.Msg);
                        TcpServerHostTask.SendNotifyRefreshMsg(); 
                        break;
                    // Listed so the message is accepted silently instead of being logged by the
                    // default branch as undefined.
                    case MqttMsgActionType.WctProductInfoChanged:
                        break;
                    case MqttMsgActionType.WctMiniappBusiness:
                        // Msg holds a nested request whose BizType selects the work. Every branch
                        // prepares an optional reply, which is published only when NeedReply is
                        // set.
                        var pushMsg = JsonConvert.DeserializeObject<WctMqttBizRequestData>(messageInfo.Msg);
                        MqttMsgResponseData resposeModel = null;
                        try
                        {
                            switch (pushMsg.BizType)
                            {
                                case WctMqttBusinessType.Ping:
                                    resposeModel = GetWctSuccessOkResponseData(messageInfo.MsgId);
                                    break;
                                case WctMqttBusinessType.ImportWctOrder:
                                    await WctService.ImportWctOrder();
                                    // The outer send also requires NeedReply, so this check only
                                    // avoids building a reply that would not be sent.
                                    if (pushMsg.NeedReply)
                                    {
                                        resposeModel = GetWctSuccessOkResponseData(messageInfo.MsgId);
                                    }
                                    break;
                                case WctMqttBusinessType.WaiterCall:
                                    var waiterCallMsg = GetWctMsgData<WctCallWaiterRequestData>(pushMsg);
                                    // Stores a warning-level notification whose extra data is JSON
                                    // with the table name, then plays a voice announcement before
                                    // replying "ok".
                                    await new NotifyMsgService().AddNotifyMsg(null
                                        , NotifyMsgLevel.WARNNING, ServiceContext.Current.Shop.OrgId
                                        , NotifyMsgType.WaiterCall, waiterCallMsg.Content
                                        , JsonConvert.SerializeObject(new { TableName = waiterCallMsg.TableName }));
                                    TcpServerHostTask.SendPlayVoice($"桌台,{waiterCallMsg.TableName},有呼叫", isVip: true);
                                    resposeModel = GetWctSuccessOkResponseData(messageInfo.MsgId);
                                    waiterCallMsg = null;
                                    break;
                                case WctMqttBusinessType.CallUpDish:
                                    var callUpDishMsg = GetWctMsgData<WctCallUpDishRequestData>(pushMsg);
                                    // Both a non-empty list of group keys and a positive
                                    // consumption id are required. Otherwise a status-1 error
                                    // reply is sent.
                                    if (!callUpDishMsg.GroupUniKeys.IsNullOrEmpty() && callUpDishMsg.ConsumptionId > 0)
                                    {
                                        var cs = await ConsumptionService.CreateConsumptionServiceByConsumptionId(callUpDishMsg.ConsumptionId);
                                        await cs.SetItemCallUp(callUpDishMsg.GroupUniKeys);
                                        resposeModel = GetWctSuccessOkResponseData(messageInfo.MsgId);
                                        TcpServerHostTask.SendTableRefreshMsg();
                                    }
                                    else
                                    {
                                        resposeModel = GetWctErrorResponseData(messageInfo.MsgId, "参数错误");
                                    }
                                    callUpDishMsg = null;
                                    break;
                                case WctMqttBusinessType.CheckWctOrderIsHandled:
                                    var checkMsg = GetWctMsgData<WctOrderImportCheckRequestData>(pushMsg);
                                    var isHandled = await WctService.CheckIsHandleByWctOrderId(checkMsg.WctOrderId);
                                    // The data is JSON-serialized, so a handled order gives the
                                    // quoted string "1" (and an unhandled one gives "0"), with
                                    // status 0.
                                    resposeModel = new MqttMsgResponseData() { compressed = false, data = JsonConvert.SerializeObject(isHandled ? "1" : "0"), requestId = messageInfo.MsgId, status = 0 };
                                    break;
                                default:
                                    // Status 2 marks a BizType without a handler. Status 0 means
                                    // success and status 1 means failure.
                                    resposeModel = new MqttMsgResponseData()
                                    {
                                        compressed = false,
                                        data = $"未实现的处理",
                                        requestId = messageInfo.MsgId,
                                        status = 2,
                                    };
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("处理扫码点餐消息异常", ex);
                            // Any handler failure becomes a status-1 reply that carries the
                            // exception message.
                            resposeModel = new MqttMsgResponseData()
                            {
                                compressed = false,
                                data = ex.Message,
                                requestId = messageInfo.MsgId,
                                status = 1
                            };
                        }

                        if (pushMsg.NeedReply && resposeModel != null)
                        {
                            // The reply goes to "notify/rmsx_wct/" followed by the Host value
                            // taken from the incoming message.
                            await PublishWctData(resposeModel, messageInfo.Host);
                        }
                        resposeModel = null;
                        pushMsg = null;
                        resposeModel = null;
                        break;
                    case MqttMsgActionType.CloudForwardRequest:
                        // 收到云端转发的信令，内部处理后把响应 POST 回云端
                        await HandleCloudSignal(messageInfo.Msg);
                        break;
                    default:
                        // The whole raw message is logged so that unknown action types can be
                        // seen.
                        LogUtil.Error("没有定义的消息：" + message);
                        break;
                }
                messageInfo = null;
            }
            catch (Exception ex)
            {
                // JSON and handler errors are logged and swallowed, so the callback always returns
                // normally to the MQTT client.
                LogUtil.Error("MqttBusinessHandler->MsgReceive 收到消息错误", ex);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("处理消息异常", ex);
        }
    }

    /// <summary>
    /// 处理云端转发的信令
    /// </summary>
    private static async Task HandleCloudSignal(string msg)
    {
        // The timestamp is set before any parsing, so even a malformed signal keeps
        // HasActiveCloudForwardRequest true for the next 300 seconds.
        LastCloudForwardRequestTime = DateTime.Now;
        try
        {
            var signal = JsonConvert.DeserializeObject<CloudSignal>(msg);
            // Without a RequestId there is no URL to respond to, so the signal is dropped without
            // a reply.
            if (signal == null || string.IsNullOrEmpty(signal.RequestId))
            {
                return;
            }
            var shopBaseUrl = DataCache.Instance.AppConfig?.ApiUrl ?? "https://posapi.example";

            CloudSignalRequest reqData;
            // An inline payload is decoded straight from base64. Without one, the request is
            // pulled by GET using the shop code, the request id and the ApiRunFlag query
            // parameter.
            if (!string.IsNullOrEmpty(signal.RawPayload))
            {
                var fullRequest = Encoding.UTF8.GetString(Convert.FromBase64String(signal.RawPayload));
                reqData = JsonConvert.DeserializeObject<CloudSignalRequest>(fullRequest);
            }
            else
            {
                // HTTP pull 降级
                var rawSignalJson = await _cloudHttpClient.GetStringAsync($"{shopBaseUrl}/{ShopConfig.Instance.ShopCode}/api/mpos/pull/{signal.RequestId}?s={DataCache.Instance.OfflineConfig.ApiRunFlag}");
                dynamic rawSignal = JsonConvert.DeserializeObject(rawSignalJson);
                // The pulled envelope carries status, msg and data fields. A non-zero status logs
                // a warning and returns without posting any response.
                if (Convert.ToInt32(rawSignal.status) != 0)
                {
                    LogUtil.Warn($"云端转发请求拉取失败: {rawSignal.msg}");
                    return;
                }
                // The dynamic data is serialized and deserialized again to map it onto
                // CloudSignalRequest.
                reqData = JsonConvert.DeserializeObject<CloudSignalRequest>(
                    JsonConvert.SerializeObject(rawSignal.data));
            }
            var actionData = JsonConvert.DeserializeObject<ActionDataModel>(reqData.RawBody);

            // These headers mirror those of a direct HTTP call to the controller. The Auth-User
            // and Auth-Pwd headers are added only when they are non-empty.
            var headers = new Dictionary<string, string>
            {
                ["Service-Flag"] = reqData.ServiceFlag,
                ["Machine-Name"] = reqData.MachineName,
                ["X-Version"] = reqData.XVersion,
                ["App-Sign"] = reqData.AppSign,
                ["User-Agent"] = reqData.UserAgent,
                ["Operator-Id"] = reqData.OperatorId,
                ["Terminal-Type"] = reqData.TerminalType,
                ["SessionID"] = reqData.SessionId,
                ["IP"] = reqData.Ip,
                ["DeviceId"] = reqData.DeviceId,
                ["Handover-Id"] = reqData.HandoverId
            };
            if (!string.IsNullOrEmpty(reqData.AuthUser))
            {
                headers["Auth-User"] = reqData.AuthUser;
            }
            if (!string.IsNullOrEmpty(reqData.AuthPwd))
            {
                headers["Auth-Pwd"] = reqData.AuthPwd;
            }
            // The defaults describe a successful, uncompressed response with no data; the
            // controller result or a caught exception replaces them below.
            var cloudResponse = new CloudForwardResponse { Status = 0, Compressed = false };
            IActionResult result;
            bool previousCloudForwardRequestFlag = false;
            try
            {
                // The previous AsyncLocal value is saved and restored in finally. The flag is
                // therefore true only for code running inside ProcessCloudRequest, including its
                // async continuations, and does not leak into later work on this flow.
                previousCloudForwardRequestFlag = IsCloudForwardRequestContext.Value;
                IsCloudForwardRequestContext.Value = true;
                try
                {
                    result = await ApiController.ProcessCloudRequest(actionData, headers);
                }
                finally
                {
                    IsCloudForwardRequestContext.Value = previousCloudForwardRequestFlag;
                }
                
                // The result is read as an ObjectResult holding a dictionary. A cast failure lands
                // in the catch below as status 2.
                var dict = (Dictionary<string, object>)((ObjectResult)result).Value;

                if (dict.TryGetValue("status", out var st))
                {
                    cloudResponse.Status = Convert.ToInt32(st);
                }
                if (dict.TryGetValue("msg", out var msgStr))
                {
                    cloudResponse.Message = msgStr.ToStr();
                }
                if (dict.TryGetValue("data", out var dataObj))
                {
                    var dataJson = JsonConvert.SerializeObject(dataObj);
                    // The threshold is on the JSON string's length. Example: a 600-character
                    // result is UTF-8 encoded, ZSTD-compressed and base64-encoded with Compressed
                    // set to true, while a 300-character result is sent as plain JSON.
                    if (dataJson.Length > 512)
                    {
                        // 超过 512 字节启用压缩（ZSTD + base64）
                        cloudResponse.Data = Convert.ToBase64String(CompressUtil.CompressByZstd(Encoding.UTF8.GetBytes(dataJson)));
                        cloudResponse.Compressed = true;
                    }
                    else
                    {
                        cloudResponse.Data = dataJson;
                    }
                }
            }
            catch (Exception ex)
            {
                // A MessageException returns status 1 with its own text. Any other exception
                // returns status 2 with generic text and no exception details.
                cloudResponse.Status = ex is MessageException ? 1 : 2;
                cloudResponse.Message = ex is MessageException ? ex.Message : "系统异常";
            }

            var postContent = new StringContent(JsonConvert.SerializeObject(cloudResponse), Encoding.UTF8, "application/json");
            // The response is posted to the response URL for this RequestId whether processing
            // succeeded or failed. An HTTP failure here is logged by the outer catch.
            await _cloudHttpClient.PostAsync($"{shopBaseUrl}/{ShopConfig.Instance.ShopCode}/api/mpos/response/{signal.RequestId}", postContent);
        }
        catch (Exception ex)
        {
            LogUtil.Error("云端转发请求处理错误", ex);
        }
    }

    /// <summary>
    /// 向消息中心发送心跳，检测在线状态
    /// </summary>
    private async Task PingBroker()
    {
        try
        {
            // Publishes a one-byte QoS 1 message with a 1-second cancellation. A timeout or
            // publish error marks the network as down.
            if (_mqttClient != null && (_mqttClient?.IsConnected ?? false))
            {
                var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                try
                {
                    var result = await _mqttClient.PublishAsync(new MqttApplicationMessage
                    {
                        Topic = "pos_status_check/ping",
                        PayloadSegment = new byte[] { 0x01 },
                        QualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce,
                        Retain = false
                    }, tokenSource.Token);
                    if (result.IsSuccess)
                    {
                        // Example: with a last success at 10:00 and the next one at 10:07, the
                        // 7-minute gap exceeds 5 minutes and triggers ReconnectSync. The first
                        // success after startup always triggers it.
                        if ((DateTime.Now - lastOnlineTime).TotalMinutes > 5)
                        {
                            _ = ReconnectSync();
                        }
                        lastOnlineTime = DateTime.Now;
                        // The online state is written and broadcast on every successful ping, so
                        // the stored value is refreshed every 5 seconds.
                        SetWorkNetWork(true);
                    }
                }
                catch
                {
                    SetWorkNetWork(false);
                }
            }
            else
            {
                // A missing or disconnected client counts as offline on every heartbeat.
                SetWorkNetWork(false);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("发送mqtt消息错误", ex);
        }
    }

    /// <summary>
    /// 离线超过5分钟后恢复在线时，补同步订单和券核对
    /// </summary>
    private async Task ReconnectSync()
    {
        // Order import and coupon reconciliation are started without being awaited, and the
        // third-party takeout sync is released for one run, so recovery work does not delay the
        // heartbeat.
        _ = WctService.ImportWctOrder();
        _ = ConsumptionService.ThirdCouponReconciliation();
        ThirdTakeoutSyncTask.SetSemaphoreCount(1);
        await Task.CompletedTask;
    }

    /// <summary>
    /// 设置全局网络状况
    /// </summary>
    /// <param name="networkEnable"></param>
    private static void SetWorkNetWork(bool networkEnable)
    {
        try
        {
            // The state is stored as "1" or "0" under the MQTT_NETWORK key, and the same value is
            // broadcast to the TCP clients.
            new SystemBusinessStateBusiness().UpdateValue(BusinessStateKey.MQTT_NETWORK, networkEnable ? "1" : "0");
            TcpServerHostTask.BroadcastSystemMessage(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.MQTT_NETWORK,
                Data = networkEnable ? "1" : "0",
            });
        }
        catch (Exception ex)
        {
            LogUtil.Error("设置网络状态错误", ex);
        }
    }

    /// <summary>
    /// 是否连接中
    /// </summary>
    public static bool IsMqttConnected
    {
        get
        {
            // True only when a client exists and reports a live connection; a cleared client reads
            // as disconnected.
            return _mqttClient != null && _mqttClient.IsConnected;
        }
    }

    /// <summary>
    /// 发送取餐叫号通知
    /// </summary>
    public static async Task PublishTakeNumberNotify()
    {
        // When the client is disconnected nothing happens and the stored flag stays unset, so a
        // later call can still send the notification.
        if (IsMqttConnected)
        {
            // The lock makes the read, publish and flag update one unit, so concurrent callers
            // send the refresh at most once per pending state. Returns inside try still release
            // the lock through finally.
            await takeNumberNotifyLock.WaitAsync();
            try
            {

                string data = new SystemBusinessStateBusiness().GetValue(BusinessStateKey.TakeNumberNotify);
                if (data.IsNullOrEmpty())
                {
                    return;
                }
                var tData = JsonConvert.DeserializeObject<TakeNumberNotifyVModel>(data);
                if (tData == null)
                {
                    return;
                }
                // An IsNotify value of 1 means this state was already pushed to the pickup screen.
                if (tData.IsNotify == 1)
                {
                    return;
                }
                // The payload is a refresh command with a fresh Uuid and the local send time,
                // published to the shop's pickup-screen topic.
                string Msg = JsonConvert.SerializeObject(new
                {
                    At = MqttMsgActionType.Refresh,
                    Msg = "refresh",
                    Uuid = Guid.NewGuid().ToString(),
                    SentTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
                //终端ID
                var sendId = ShopConfig.Instance.ShopCode;
                //发送的目标
                string sendTopic = $"notify/rmsx/pickup-screen/{sendId}";

                var mqttMessage = new MqttApplicationMessage();
                mqttMessage.Topic = sendTopic;
                mqttMessage.QualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce;
                mqttMessage.Retain = false;

                mqttMessage.PayloadSegment = Encoding.UTF8.GetBytes(Msg);
                var pushResult = await _mqttClient.PublishAsync(mqttMessage);

                // The state is marked as notified and saved after the publish returns.
                tData.IsNotify = 1;
                new SystemBusinessStateBusiness().UpdateTakeNumberNotify(JsonConvert.SerializeObject(tData));
                tData = null;
            }
            catch (Exception ex)
            {
                LogUtil.Error("推送取餐叫号通知失败", ex);
            }
            finally
            {
                takeNumberNotifyLock.Release();
            }
        }
    }

    /// <summary>
    /// 发送WCT回复消息
    /// </summary>
    /// <param name="message"></param>
    /// <param name="host"></param>
    /// <returns></returns>
    public async Task PublishWctData(MqttMsgResponseData message, string host)
    {
        // The reply topic is built from the Host field of the incoming WCT message, and the reply
        // is sent with QoS 1 and no retain flag.
        string topic = "notify/rmsx_wct/" + host;// 发送的主题
        var mqttMessage = new MqttApplicationMessage();
        mqttMessage.Topic = topic;
        mqttMessage.QualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce;
        mqttMessage.Retain = false;
        mqttMessage.PayloadSegment = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(message));
        var response = await _mqttClient.PublishAsync(mqttMessage);
    }
    /// <summary>
    /// The success reply carries the JSON string "ok" (quoted) with status 0, while error replies
    /// carry raw text with status 1.
    /// </summary>
    public static MqttMsgResponseData GetWctSuccessOkResponseData(string requestId)
        => new MqttMsgResponseData() { compressed = false, data = JsonConvert.SerializeObject("ok"), requestId = requestId, status = 0 };
    public static MqttMsgResponseData GetWctErrorResponseData(string requestId, string errMsg)
        => new MqttMsgResponseData() { compressed = false, data = errMsg, requestId = requestId, status = 1 };
    /// <summary>
    /// CompressType 1 means base64-wrapped LZ4 and CompressType 2 means base64-wrapped ZSTD. Any
    /// other type leaves the text empty, and Newtonsoft returns null for empty input.
    /// </summary>
    private static T GetWctMsgData<T>(WctMqttBizRequestData msgData)
    {
        var dataStr = string.Empty;
        if (msgData.IsCompressed)
        {
            if (msgData.CompressType == 1)
            {
                dataStr = Encoding.UTF8.GetString(CompressUtil.UnCompressByLZ4(Convert.FromBase64String(msgData.Data)));
            }
            else if (msgData.CompressType == 2)
            {
                dataStr = Encoding.UTF8.GetString(CompressUtil.UnCompressByZstd(Convert.FromBase64String(msgData.Data)));
            }
        }
        else
        {
            dataStr = msgData.Data;
        }
        return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(dataStr);
    }


    /// <summary>
    /// 向Mpos进行消息订单推送
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    public static async Task PublishMPOSMsgData(MqttMsgVModel message)
    {
        // The send is skipped silently when the client is disconnected. The target topic uses the
        // full shop code: "notify/rmsx/mpos_msg/" followed by the code.
        if (!IsMqttConnected)
        {
            return;
        }
        //终端ID
        var sendId = _shopCode;
        //发送的目标
        string sendTopic = $"notify/rmsx/mpos_msg/{sendId}";
        var mqttMessage = new MqttApplicationMessage();
        mqttMessage.Topic = sendTopic;
        mqttMessage.QualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce;
        mqttMessage.Retain = false;
        mqttMessage.PayloadSegment = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(message));
        var pushResult = await _mqttClient.PublishAsync(mqttMessage);
    }

    /// <summary>
    /// MPOS订单变更通知：通知MPOS刷新指定订单
    /// </summary>
    /// <param name="consumptionId">订单ID</param>
    /// <param name="msgType">消息类型</param>
    /// <param name="deviceId">发起变更的设备ID</param>
    public static async Task PublishOrderChangedMsg(long consumptionId, MqttMsgType msgType, string deviceId = null)
    {
        // Non-positive ids are ignored. Data holds the consumption id and device id as a JSON
        // string nested inside the outer message JSON.
        if (consumptionId <= 0)
        {
            return;
        }
        await PublishMPOSMsgData(new MqttMsgVModel
        {
            MsgType = msgType,
            Data = Newtonsoft.Json.JsonConvert.SerializeObject(new MqttOrderChangedData
            {
                ConsumptionId = consumptionId,
                DeviceId = deviceId
            })
        });
    }
    /// <summary>
    /// 发送基础数据刷新的消息，通知各个端刷新
    /// </summary>
    /// <returns></returns>
    public static async Task SendBasicDataRefreshMsg()
    {
        // Runs in the background, so the caller's await completes at once. After 600 ms the TCP
        // clients are told the online menu changed, and MPOS is notified only when a forwarded
        // request was seen within the last 300 seconds.
        _ = Task.Run(async () =>
        {
            await Task.Delay(600);
            TcpServerHostTask.BroadcastSystemMessage(new InteralMessageDataVModel() { BizType = MessageBusinessType.OLMenuImageChanged });
            if (HasActiveCloudForwardRequest)
            {
                await PublishMPOSMsgData(new MqttMsgVModel() { MsgType = MqttMsgType.OnlineMenuDataChanged });
            }
        });
    }
}
