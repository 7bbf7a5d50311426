/*
 * Runs a background loop that waits until the service may run, the database is reachable, the shop
 * is registered and the host task is initialized. It then starts a TCP server on a port read from
 * ServerHostService, and every 20 seconds it prunes sessions whose last heartbeat is more than
 * five minutes old. The static _server is shared with the static Send* helpers, which wrap a
 * business type in an InteralMessageVModel, serialize it to JSON and broadcast it to every session
 * as a "SYS:" frame. Every frame is a 4-byte BitConverter length followed by UTF-8 text that ends
 * with the end flag string. Sessions register on connect, receive their id, reassemble frames from
 * the stream, and dispatch "MSG:", "H:" and "REMOVE_CLIENT_ID:" messages: chat is relayed to the
 * other sessions, and some JSON business types start local print, cache, upload or MQTT actions.
 */
using App.Sync;
using NetCoreServer;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.WinService.Cores;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Tasks
{
    public class TcpServerHostTask : Microsoft.Extensions.Hosting.BackgroundService
    {
        /// <summary>
        /// Shared by the hosting loop and the static broadcast helpers; while it is null no server
        /// is listening and every broadcast is silently dropped.
        /// </summary>
        private static ServerHostServer? _server;

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // When the service may not run, any running server is stopped and released, so a
                // fresh one is built with a newly read port once CanRun returns true again; this
                // check polls every 5 seconds.
                if (await DALLALIN.RMS.WinService.Cores.ServiceHelper.CanRun(true).ConfigureAwait(false) == false)
                {
                    if (_server != null)
                    {
                        _server?.Stop();

                        _server = null;
                    }

                    await Task.Delay(5000, stoppingToken).ConfigureAwait(false);
                    continue;
                }
                // No server is started until the database is reachable and the shop is registered;
                // a server that is already running is left alone here and is not pruned meanwhile.
                if (!DbConnectHelper.IsDbOk|| !ShopConfig.Instance.IsRegistered)
                {
                    await Task.Delay(2000, stoppingToken);
                    continue;
                }
                // Also waits for CheckDbConnectionTask to finish its initialization, polling
                // quickly every 200 ms because this wait is expected to be short.
                if (!CheckDbConnectionTask.HostTaskIsInit) 
                {
                    await Task.Delay(200, stoppingToken).ConfigureAwait(false);
                    continue;
                }
                Exception? error = null;
                try
                {
                    // The first successful pass creates the server; every later pass only prunes
                    // stale sessions.
                    if (_server == null)
                    {
                        int port = await ServerHostService.GetServerHostPort();
                        // A port of zero or below means hosting is not configured, so nothing
                        // starts and the lookup is tried again after the 20 second delay.
                        if(port > 0)
                        {
                            var server = new ServerHostServer(IPAddress.Any, port);
                            // Only a server whose Start succeeded is published to _server; a
                            // failed one is disposed and the whole attempt repeats on the next
                            // pass.
                            if (server.Start())
                                _server = server;
                            else
                                server.Dispose();
                        }
                    }
                    else
                    {
                        _server.RemoveInactiveSessions();
                    }
                }catch(Exception ex)
                {
                    error = ex;
                }
                // Failures in the port lookup, the start or the pruning are logged and add a 2
                // second pause before the regular 20 second wait.
                if(error != null)
                {
                    LogUtil.Error("处理业务错误", error);
                    await Task.Delay(2000, stoppingToken);
                }
                error = null;

                // This delay sets the pruning cadence, so a silent session can stay registered for
                // up to about five minutes and twenty seconds.
                await Task.Delay(20000, stoppingToken); //死循环，让它一直开着
            }
        }
        /// <summary>
        /// Clients receive "SYS:" followed by this JSON envelope and the end flag; the data is
        /// always sent as a CmdMsg.
        /// </summary>
        public static void BroadcastSystemMessage(InteralMessageDataVModel data)
        {
            if (_server == null )
                return;
            InteralMessageVModel message = new InteralMessageVModel()
            {
                MsgType = InteralMessageType.CmdMsg,
                Data = data,
            };
            string json = JsonConvert.SerializeObject(message);

            _server.BroadcastSystemMessage(json);
        }

        public static void SendTableRefreshMsg()
        {
            BroadcastSystemMessage(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.RefreshTable,
            });
        }
        public static void SendNotifyRefreshMsg()
        {
            BroadcastSystemMessage(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.RefreshNotice,
            });
        }
        /// <summary>
        /// 通知手机端需要导入点餐订单
        /// </summary>
        public static void SendNeedImportWctOrderRefreshMsg()
        {
            BroadcastSystemMessage(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.NeedImportWctOrder,
            });
        }
        /// <summary>
        /// 播放音频推送
        /// </summary>
        /// <param name="text"></param>
        /// <param name="repeatCount"></param>
        public static void SendPlayVoice(string text, int repeatCount = 1, bool isVip = true)
        {
            // The payload is serialized on its own and carried as a string in Data, so clients
            // receive JSON nested as a string inside the envelope JSON.
            PlayVoicePayload payload = new PlayVoicePayload
            {
                Text = text,
                RepeatCount = repeatCount,
                IsVip = isVip,
            };

            BroadcastSystemMessage(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.PlayVoice,
                Data = JsonConvert.SerializeObject(payload),
            });
        }

        /// <summary>
        /// 发送订单变化消息给PC客户端（点餐通知、VIP通知、会员更新等）
        /// </summary>
        /// <param name="consumptionId">账单ID</param>
        /// <param name="bizType">业务类型</param>
        public static void SendOrderChangedMsg(long consumptionId, MessageBusinessType bizType, string? deviceId = null)
        {
            // The bill id travels as its decimal text in Data, and DeviceId stays null unless a
            // caller passes one.
            BroadcastSystemMessage(new InteralMessageDataVModel()
            {
                BizType = bizType,
                Data = consumptionId.ToString(),
                DeviceId = deviceId
            });
        }

        /// <summary>
        /// Publishes only while MqttMessageTask reports an active cloud forward request and the
        /// text parses to a positive long; "123" publishes for 123, while "", "abc" or "0" do
        /// nothing.
        /// </summary>
        private static async Task PublishOrderChangedMqttAsync(string consumptionIdText, MqttMsgType msgType)
        {
            if (MqttMessageTask.HasActiveCloudForwardRequest &&
                !consumptionIdText.IsNullOrWhiteSpace() &&
                long.TryParse(consumptionIdText, out long cid) && cid > 0)
            {
                await MqttMessageTask.PublishOrderChangedMsg(cid, msgType);
            }
        }

      #region Server Hosting
        /// <summary>
        /// Server host server
        /// </summary>
        public class ServerHostServer : NetCoreServer.TcpServer
        {
            /// <summary>
            /// Keyed by each session's SessionId; filled in OnConnected and emptied by
            /// OnDisconnected, REMOVE_CLIENT_ID or pruning. A concurrent dictionary lets broadcasts
            /// enumerate while sessions come and go.
            /// </summary>
            private readonly ConcurrentDictionary<Guid, ServerHostSession> _sessions = new ConcurrentDictionary<Guid, ServerHostSession>();

            public ServerHostServer(IPAddress address, int port) : base(address, port)
            {
            }



            /// <summary>
            /// NetCoreServer calls this for every accepted connection, so each client gets its own
            /// ServerHostSession bound to this server.
            /// </summary>
            protected override TcpSession CreateSession() { return new ServerHostSession(this); }

            public void RegisterSession(Guid sessionId, ServerHostSession session)
            {
                // TryAdd ignores a duplicate key; since each session makes its own new Guid, a
                // duplicate does not arise here.
                _sessions.TryAdd(sessionId, session);
                Console.WriteLine($"客户端连接: {sessionId} (总数: {_sessions.Count})");
            }

            public void RemoveSession(Guid sessionId)
            {
                 _sessions.TryRemove(sessionId,out _);
            }


            public void BroadcastSystemMessage(string message)
            {
                try
                {
                    // For message "{}" the frame body is "SYS:{}" plus the end flag, and the
                    // header holds that body's UTF-8 byte count (not its character count) in
                    // machine byte order.
                    string msg = "SYS:" + message + Consts.TcpMsgEndFlagsString;
                    byte[] messageBytes = Encoding.UTF8.GetBytes(msg);


                    // 添加4字节长度头
                    byte[] lengthBytes = BitConverter.GetBytes(messageBytes.Length);
                    byte[] fullMessage = new byte[lengthBytes.Length + messageBytes.Length];
                    Buffer.BlockCopy(lengthBytes, 0, fullMessage, 0, lengthBytes.Length);
                    Buffer.BlockCopy(messageBytes, 0, fullMessage, lengthBytes.Length, messageBytes.Length);

                    //发送给自己，否则自己监听不到，因为好多地方用到这个通知
                    foreach (var session in _sessions.Values)
                    {
                        // The same frame array is queued to every session; SendAsync only queues
                        // it, so a slow client does not block the loop.
                        session.SendAsync(fullMessage, 0, fullMessage.Length);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("发送消息失败:", ex);
                }
            }

            public void BroadcastChatMessage(Guid senderId, string message)
            {
                try
                {                
                    string msg = "MSG:" + message + Consts.TcpMsgEndFlagsString;
                    byte[] messageBytes = Encoding.UTF8.GetBytes(msg);

                
                    // 添加4字节长度头
                    byte[] lengthBytes = BitConverter.GetBytes(messageBytes.Length);
                    byte[] fullMessage = new byte[lengthBytes.Length + messageBytes.Length];
                    Buffer.BlockCopy(lengthBytes, 0, fullMessage, 0, lengthBytes.Length);
                    Buffer.BlockCopy(messageBytes, 0, fullMessage, lengthBytes.Length, messageBytes.Length);

                    // Relays to every registered session except the sender, so the sender never
                    // gets its own chat back.
                    foreach (var (id,session) in _sessions)
                    {
                        if (id != senderId)
                        {
                            session.SendAsync(fullMessage, 0, fullMessage.Length);
                        }
                    }
                }
                catch(Exception ex)
                {
                    LogUtil.Error("发送消息失败:", ex);
                }                
            }
            public void SendHeartBeat(Guid senderId)
            {
                try
                {
                    // The heartbeat reply carries only "H:" and the end flag, uses the same length
                    // framing, and goes only to the session that sent the heartbeat.
                    string msg = "H:"+ Consts.TcpMsgEndFlagsString;
                    byte[] messageBytes = Encoding.UTF8.GetBytes(msg);

                
                    // 添加4字节长度头
                    byte[] lengthBytes = BitConverter.GetBytes(messageBytes.Length);
                    byte[] fullMessage = new byte[lengthBytes.Length + messageBytes.Length];
                    Buffer.BlockCopy(lengthBytes, 0, fullMessage, 0, lengthBytes.Length);
                    Buffer.BlockCopy(messageBytes, 0, fullMessage, lengthBytes.Length, messageBytes.Length);

                    // If the sender has already been removed from the registry, no reply is sent.
                    if (_sessions.TryGetValue(senderId, out var session))
                    {
                        session.SendAsync(fullMessage, 0, fullMessage.Length);
                    }
                }
                catch(Exception ex)
                {
                    LogUtil.Error("发送消息失败:", ex);
                }
            }

            protected override void OnError(SocketError error)
            {
               
            }

            internal void RemoveInactiveSessions()
            {
                List<Guid> invalidSessionIds = new List<Guid>();
                foreach (var (k,session) in _sessions)
                {
                    // LastReceiveHeartBeatTime starts when the session object is created, so a
                    // client that never sends "H:" is dropped from the registry five minutes after
                    // connecting.
                    var timeoutSeconds = (DateTime.Now - session.LastReceiveHeartBeatTime).TotalSeconds;
                    if(timeoutSeconds > TimeSpan.FromMinutes(5).TotalSeconds)
                    {
                        invalidSessionIds.Add(k);
                    }
                }

                // Ids are gathered first and removed afterwards, so the dictionary is not changed
                // during the scan.
                if (invalidSessionIds?.Count > 0)
                {
                    foreach (var id in invalidSessionIds)
                    {
                        // Only the registry entry is removed, so broadcasts stop reaching that
                        // session; this method does not disconnect the socket.
                        _sessions.TryRemove(id, out _);
                    }
                }
            }
        }

        /// <summary>
        /// Server host session
        /// </summary>
        public class ServerHostSession : TcpSession
        {
            private readonly ServerHostServer _server;
            /// <summary>
            /// Created once per session, sent to the client in the "ID:" frame on connect, and used
            /// as the registry key.
            /// </summary>
            public  Guid SessionId { get; } = Guid.NewGuid();
            /// <summary>
            /// Written by the receive path when "H:" arrives and read by RemoveInactiveSessions on
            /// the hosting loop.
            /// </summary>
            public DateTime LastReceiveHeartBeatTime = DateTime.Now;

            /// <summary>
            /// Accumulates bytes across OnReceived calls; valid data always starts at index 0 and
            /// runs for receivedDataLength bytes.
            /// </summary>
            private byte[] receivedData = new byte[4096];
            private int receivedDataLength = 0;
            private readonly object lockReceived = new object();
            /// <summary>
            /// Caps a single message body at 200 MiB; the receive buffer may grow to this plus the
            /// 4 header bytes.
            /// </summary>
            private const int MaxMessageLength = 200 * 1024 * 1024;
            /// <summary>
            /// TrimEnd treats these as a set of characters and strips any trailing run of them, not
            /// only one exact copy of the flag string.
            /// </summary>
            private static readonly char[] TcpMessageEndFlagChars = Consts.TcpMsgEndFlagsString.ToCharArray();

            public ServerHostSession(ServerHostServer server) : base(server)
            {
                _server = server;
            }

            protected override void OnConnected()
            {                 
                // Registering before the id frame is sent lets a broadcast made right after
                // connecting reach this client.
                _server.RegisterSession(SessionId, this);
                try
                {
                    // The first frame every client receives announces its session id, framed the
                    // same way as broadcasts.
                    string msg = $"ID:{SessionId}{Consts.TcpMsgEndFlagsString}";
                    byte[] messageBytes = Encoding.UTF8.GetBytes(msg);


                    // 添加4字节长度头
                    byte[] lengthBytes = BitConverter.GetBytes(messageBytes.Length);
                    byte[] fullMessage = new byte[lengthBytes.Length + messageBytes.Length];
                    Buffer.BlockCopy(lengthBytes, 0, fullMessage, 0, lengthBytes.Length);
                    Buffer.BlockCopy(messageBytes, 0, fullMessage, lengthBytes.Length, messageBytes.Length);
                    SendAsync(fullMessage, 0, fullMessage.Length);
                }
                catch(Exception ex)
                {
                    LogUtil.Error("发送消息失败:", ex);
                }
            }

            protected override void OnDisconnected()
            {
                _server.RemoveSession(SessionId);
            }

            protected override void OnReceived(byte[] buffer, long offset, long size)
            {
                try
                {
                    // Invalid ranges or an empty read are ignored without any logging.
                    if (buffer == null || offset < 0 || size <= 0 || offset + size > buffer.Length)
                        return;

                    List<string> messages = new List<string>();
                    // The lock guards the buffer and its length; frames are decoded inside it, but
                    // handlers run after it is released, so broadcasts never happen while it is
                    // held.
                    lock (lockReceived)
                    {
                        // Checked casts make an offset or size beyond int range throw
                        // OverflowException, which the outer catch reports.
                        int receivedSize = checked((int)size);
                        EnsureReceiveBufferCapacity(receivedDataLength + receivedSize);
                        Buffer.BlockCopy(buffer, checked((int)offset), receivedData, receivedDataLength, receivedSize);
                        receivedDataLength += receivedSize;

                        // 循环解析TCP包："4字节长度前缀 + UTF8消息体"
                        while (receivedDataLength >= 4)
                        {
                            // Reads the header in machine byte order, matching the
                            // BitConverter.GetBytes framing that the sending methods here use.
                            int messageLength = BitConverter.ToInt32(receivedData, 0);
                            // A negative or oversized length discards every buffered byte and
                            // throws; the session stays connected and treats the next bytes as a
                            // fresh header.
                            if (messageLength < 0 || messageLength > MaxMessageLength)
                            {
                                receivedDataLength = 0;
                                throw new System.IO.InvalidDataException($"TCP消息长度无效:{messageLength}");
                            }

                            // Example: with 10 bytes buffered and a header of 4, the packet is 8
                            // bytes, bytes 4 to 7 are decoded, the last 2 bytes move to the front,
                            // and the loop stops because 2 is less than 4.
                            int packetLength = 4 + messageLength;
                            if (receivedDataLength < packetLength)
                                break; // 整包未完整，等下一批次到达

                            string message = Encoding.UTF8.GetString(receivedData, 4, messageLength);
                            messages.Add(message.TrimEnd(TcpMessageEndFlagChars));

                            // 移除已消费数据，保留未完整的后续数据
                            int remainLength = receivedDataLength - packetLength;
                            if (remainLength > 0)
                                Buffer.BlockCopy(receivedData, packetLength, receivedData, 0, remainLength);
                            receivedDataLength = remainLength;
                        }
                    }

                    // Each message is handled in its own try, so one failing handler does not stop
                    // the messages after it.
                    foreach (var message in messages)
                    {
                        try
                        {
                            HandleMessage(message);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("处理消息错误", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Framing errors end up here, and messages already decoded in the same batch
                    // are not handled because the throw happens before the handling loop.
                    Console.WriteLine($"消息处理错误: {ex.Message}");
                }
            }

            /// <summary>
            /// Doubles the capacity until it fits: from 4096, a need of 10000 goes to 8192 and then
            /// 16384. Growth is clamped at MaxMessageLength + 4, and the method throws if even that
            /// is too small.
            /// </summary>
            private void EnsureReceiveBufferCapacity(int requiredLength)
            {
                if (requiredLength <= receivedData.Length)
                    return;

                int newLength = receivedData.Length;
                while (newLength < requiredLength)
                {
                    newLength = Math.Min(newLength * 2, MaxMessageLength + 4);
                    if (newLength < requiredLength && newLength == MaxMessageLength + 4)
                        throw new System.IO.InvalidDataException($"TCP接收数据超过最大长度:{MaxMessageLength}");
                }

                Array.Resize(ref receivedData, newLength);
            }

            private void HandleMessage(string message)
            {
                // Messages arrive here with the end flag characters already trimmed by OnReceived.
                if (message.StartsWith("MSG:"))
                {
                    var content = message.Substring("MSG:".Length);
                    if (!content.IsNullOrWhiteSpace())
                    {
                        try
                        {
                            //判断是否系统设置的json
                            if (content.Trim().StartsWith("{"))
                            {
                                // Content that starts with "{" is read as an envelope; invalid
                                // JSON throws, is logged below, and the chat is still relayed
                                // afterwards.
                                var userData = JsonConvert.DeserializeObject<InteralMessageVModel>(content);
                                var bizType = userData?.Data?.BizType;
                                // PrintReceipt returns early, so it is the only business type that
                                // is not relayed as chat.
                                if (bizType == MessageBusinessType.PrintReceipt)
                                {
                                    PrintTaskService.Instance.ManualRunPrint();
                                    return;
                                }
                                else if (bizType == MessageBusinessType.ClearCache)
                                {
                                    DataCache.Instance.AddClearCacheTimes();
                                }
                                else if (bizType == MessageBusinessType.RecoverHCCash)
                                {
                                    ConsumptionSyncWorker.RequestUpload();
                                }
                                else if (bizType == MessageBusinessType.RecoverTestCash)
                                {
                                    NoteUploadWorker.IncrementNeedUploadNotes();
                                }
                                else if (bizType == MessageBusinessType.NumberCalled)
                                {
                                    // 叫号通知：MQTT推送到小程序，通知手机端播放提示音
                                    MqttMessageTask.PublishTakeNumberNotify();
                                }
                                else if (bizType == MessageBusinessType.Qrdrtc)
                                {
                                    // The returned task is not awaited, so the chat relay below
                                    // goes ahead without waiting for the MQTT publish.
                                    TcpServerHostTask.PublishOrderChangedMqttAsync(userData!.Data.Data, MqttMsgType.PlayVoice);
                                }
                                else if (bizType == MessageBusinessType.Mdrtc)
                                {
                                    TcpServerHostTask.PublishOrderChangedMqttAsync(userData!.Data.Data, MqttMsgType.OrderStatusUpdate);
                                }
                                
                            }
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("处理消息错误", ex);
                        }
                    }
                    //广播聊天消息
                    //工具在发的消息也统一给工具人员发送
                    _server.BroadcastChatMessage(SessionId, content);
                }
                else if (message.StartsWith("H:"))
                {
                    // Echoes the heartbeat, then refreshes the timestamp that
                    // RemoveInactiveSessions compares against its five-minute limit.
                    _server.SendHeartBeat(SessionId);
                    LastReceiveHeartBeatTime = DateTime.Now;
                }
                else if (message.StartsWith("REMOVE_CLIENT_ID:")) 
                {
                    try
                    {
                        // Removes the session whose id follows the prefix from the registry only;
                        // an id the Guid constructor cannot parse makes it throw, and the empty
                        // catch ignores that.
                        _server.RemoveSession(new Guid(message.TrimStart("REMOVE_CLIENT_ID:".ToArray())));
                    }
                    catch
                    {
                        
                    }
                }
            }
        }
        #endregion
    }
}
