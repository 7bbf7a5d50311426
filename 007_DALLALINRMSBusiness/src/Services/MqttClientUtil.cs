/*
 * Publishes messages to this shop's mobile terminals over MQTT through one shared client that
 * connects on first use. SendMsg wraps a type and payload in the message model and hands
 * publishing to a background task, so the caller never waits and failures only reach the log.
 * SendMsgAsync serializes the model to UTF-8 JSON and publishes it to the shop topic at least
 * once, with no retain flag. GetConnectedClientAsync uses a semaphore so only one connection
 * attempt runs at a time. It reuses the client while it is connected, and otherwise reads the host
 * setting, disposes the old client and connects a new one.
 */
using System.Text;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 本地消息中心（MQTT）客户端：连接 AppConfig.MqttHost，向移动端（MPOS）推送门店消息
    /// </summary>
    public static class MqttClientUtil
    {
        /// <summary>
        /// MQTT 默认端口
        /// </summary>
        private const int DefaultPort = 1883;

        /// <summary>
        /// A single-permit semaphore makes concurrent senders share one connection attempt instead
        /// of each creating a client.
        /// </summary>
        private static readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Shared by all sends. It is replaced on reconnect and read or assigned only while the
        /// semaphore is held.
        /// </summary>
        private static IMqttClient _mqttClient;

        /// <summary>
        /// 移动端消息主题：notify/rmsx/mpos_msg/{门店编码}
        /// </summary>
        public static string MposTopic => $"notify/rmsx/mpos_msg/{ShopConfig.Instance.ShopCode}";

        /// <summary>
        /// 发送消息给本门店的移动端（后台发送，不等待结果；失败记日志）
        /// </summary>
        /// <param name="msgType">消息类型</param>
        /// <param name="data">消息数据，序列化为JSON放入 Data；null 时 Data 为空</param>
        public static void SendMsg(MqttMsgType msgType, object data)
        {
            // A string payload is used as Data unchanged, and any other object is serialized. This
            // keeps a string from being quoted a second time.
            var message = new MqttMsgVModel
            {
                MsgType = msgType,
                Data = data == null ? null : (data as string ?? JsonConvert.SerializeObject(data))
            };
            // The task is discarded. A missing host, a connect timeout and a publish error all end
            // in the log entry below.
            _ = Task.Run(async () =>
            {
                try
                {
                    await SendMsgAsync(message);
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"MQTT消息发送失败：{msgType}", ex);
                }
            });
        }

        /// <summary>
        /// 发送消息给本门店的移动端
        /// </summary>
        public static async Task SendMsgAsync(MqttMsgVModel message)
        {
            // Connecting happens before the message is built, so a connection failure throws and
            // nothing is published.
            var client = await GetConnectedClientAsync();
            var mqttMessage = new MqttApplicationMessageBuilder()
                .WithTopic(MposTopic)
                .WithPayload(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message)))
                .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                .WithRetainFlag(false)
                .Build();
            await client.PublishAsync(mqttMessage);
        }

        /// <summary>
        /// 取已连接的客户端，未连接时按 AppConfig.MqttHost（host 或 host:port）连接
        /// </summary>
        private static async Task<IMqttClient> GetConnectedClientAsync()
        {
            // The lock is held for the whole connect, so other senders can wait up to the connect
            // timeout.
            await _locker.WaitAsync();
            try
            {
                if (_mqttClient != null && _mqttClient.IsConnected)
                {
                    return _mqttClient;
                }
                var hostSetting = ShopConfig.Instance.AppConfig?.MqttHost;
                if (hostSetting.IsNullOrWhiteSpace())
                {
                    throw new InvalidOperationException("未配置消息中心地址（MqttHost）");
                }
                var host = hostSetting.Trim();
                var port = DefaultPort;
                var colon = host.LastIndexOf(':');
                if (colon > 0 && int.TryParse(host.Substring(colon + 1), out var settingPort))
                {
                    port = settingPort;
                    host = host.Substring(0, colon);
                }

                // Disposes the disconnected client before replacing it, so only one client
                // instance stays referenced.
                _mqttClient?.Dispose();
                _mqttClient = new MqttClientFactory().CreateMqttClient();
                // A new GUID in the client id makes each connection's id unique, even for
                // reconnects from the same shop.
                var options = new MqttClientOptionsBuilder()
                    .WithTcpServer(host, port)
                    .WithClientId($"rms-pos-util-{ShopConfig.Instance.ShopCode}-{Guid.NewGuid():N}")
                    .WithProtocolVersion(MqttProtocolVersion.V311)
                    .WithKeepAlivePeriod(TimeSpan.FromSeconds(30))
                    .Build();
                // The connect is limited to 10 seconds. On failure the field holds an unconnected
                // client, so the next send tries again.
                await _mqttClient.ConnectAsync(options).WaitAsync(TimeSpan.FromSeconds(10));
                return _mqttClient;
            }
            finally
            {
                // Released in finally, so a failed or timed-out connect does not block later
                // senders.
                _locker.Release();
            }
        }
    }
}
