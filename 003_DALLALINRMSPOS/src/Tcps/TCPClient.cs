/*
 * TCP client built on NetCoreServer that exchanges length-prefixed UTF-8 frames: a 4-byte
 * BitConverter length in host byte order, followed by that many text bytes. OnReceived appends
 * incoming bytes to a growable buffer under a lock. It then cuts out every complete frame, strips
 * the end-flag suffix, and raises MessageReceived, keeping any partial frame for the next call.
 * The three send methods build "PREFIX:" text plus the end flag in the same frame format, and send
 * only while _isConnected is set. Disconnects and socket errors reach subscribers through
 * MessageReceived as "SYS:" strings.
 */
using NetCoreServer;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;
using System;
using System.Net.Sockets;
using System.Text;

namespace DALLALIN.RMS.POS.Tcps
{
    internal class TCPClient : NetCoreServer.TcpClient
    {
        /// <summary>
        /// In the shown code this is set only by OnConnected. The public setter lets other code
        /// refresh it when a server heartbeat arrives.
        /// </summary>
        private DateTime _heartbeatTime = DateTime.MinValue;
        private const int LengthPrefixSize = 4; // 消息长度前缀大小（4字节）
        private const int MaxMessageLength = 4 * 1024 * 1024; // 最大消息长度4MB
        private readonly object receivedDataLock = new object(); // 接收数据专用锁
        /// <summary>
        /// Only the first receivedDataLength bytes hold unprocessed data. The array grows but never
        /// shrinks.
        /// </summary>
        private byte[] receivedData = new byte[8192]; // 累积数据缓冲区，初始8KB
        private bool _isConnected;
        private int receivedDataLength = 0; // 已累积数据长度

        public event Action<string>? MessageReceived;

        // 服务器发送心跳包,客户端判断是否连接
        public DateTime HeartbeatTime
        {
            get
            {
                return _heartbeatTime;
            }
            set
            {
                _heartbeatTime = value;
            }
        }

        public TCPClient(string address, int port)
            : base(address, port)
        {
        }

        public bool IsOnline
        {
            get
            {
                if (_isConnected)
                {
                    // Example: connected at 10:00:00 with no later HeartbeatTime update means
                    // IsOnline turns false at 10:00:10 even though the socket may still be open.
                    return (DateTime.Now - HeartbeatTime).TotalSeconds < 10.0;
                }
                return false;
            }
        }

        public void StopClient()
        {
            // Cleared first so the send methods stop immediately. The loop then blocks the caller
            // until the base IsConnected reports false.
            _isConnected = false;
            DisconnectAsync();
            while (IsConnected)
            {
                Thread.Yield();
            }
        }

        protected override void OnConnected()
        {
            HeartbeatTime = DateTime.Now;
            _isConnected = true;
        }

        protected override void OnDisconnected()
        {
            _isConnected = false;
            // The disconnect notice travels on the same channel as server messages, distinguished
            // only by its "SYS:" prefix.
            MessageReceived?.Invoke("SYS:与服务器断开连接");
        }

        protected override void OnReceived(byte[] buffer, long offset, long size)
        {
            try
            {
                // Serialises access to receivedData and receivedDataLength, which this method both
                // grows and compacts.
                lock (receivedDataLock)
                {
                    // 参数安全性检查
                    if (offset < 0 || size <= 0 || offset + size > buffer.Length ||
                        size > int.MaxValue) // 确保size不超过int范围
                    {
                        // An invalid chunk is dropped, while bytes already accumulated are kept.
                        LogUtil.Error($"接收消息参数无效，offset:{offset}，size:{size}，bufferLength:{buffer.Length}");
                        return;
                    }

                    // 转换为int类型（确保安全）
                    int dataSize = (int)size;

                    // 检查累积缓冲区是否需要扩容（使用checked避免溢出）
                    int requiredLength = checked(receivedDataLength + dataSize);
                    // The checked sum throws OverflowException if the total would exceed int
                    // range. The outer catch logs it and the chunk is lost.
                    EnsureBufferCapacity(requiredLength);

                    // 将接收的数据追加到累积缓冲区
                    Buffer.BlockCopy(buffer, (int)offset, receivedData, receivedDataLength, dataSize);
                    receivedDataLength += dataSize;

                    // 循环处理所有完整的消息
                    int processedLength = 0;
                    // Loops as long as at least a length prefix remains, so one chunk can yield
                    // several messages.
                    while (receivedDataLength - processedLength >= LengthPrefixSize)
                    {
                        // 读取消息长度
                        int messageLength = BitConverter.ToInt32(receivedData, processedLength);

                        // 检查消息长度合法性
                        if (messageLength <= 0 || messageLength > MaxMessageLength)
                        {
                            // Framing cannot be recovered after a bad length, so every buffered
                            // byte is discarded, including any frames that follow this prefix.
                            LogUtil.Error($"接收到无效消息长度:{messageLength}，已清空接收缓冲区");
                            receivedDataLength = 0; // 清空无效数据
                            return;
                        }

                        // 检查是否收到完整消息（长度前缀 + 消息内容）
                        int totalMessageLength = LengthPrefixSize + messageLength;
                        // Example: 10 bytes buffered with a prefix of 20 needs 24 bytes, so the
                        // loop stops and waits for more data.
                        if (receivedDataLength - processedLength < totalMessageLength)
                        {
                            break; // 消息不完整，等待更多数据
                        }

                        // 解码消息内容
                        string message = Encoding.UTF8.GetString(receivedData, processedLength + LengthPrefixSize, messageLength);

                        // 处理消息（保持原有逻辑）
                        if (message.EndsWith(Consts.TcpMsgEndFlagsString, StringComparison.Ordinal))
                        {
                            // The end flag is removed only when present, and a frame without it is
                            // delivered unchanged.
                            message = message.Substring(0, message.Length - Consts.TcpMsgEndFlagsString.Length);
                        }
                        try
                        {
                            // Handler exceptions are caught per message so the remaining frames in
                            // the buffer are still delivered.
                            MessageReceived?.Invoke(message);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error("处理消息错误", ex);
                        }

                        // 移动处理位置到下一个消息
                        processedLength += totalMessageLength;
                    }

                    // 移除已处理的数据，保留剩余部分
                    if (processedLength > 0)
                    {
                        // Compaction example: 30 bytes buffered and one 4+20 frame processed
                        // leaves 6 bytes, which are moved to index 0.
                        receivedDataLength -= processedLength;
                        if (receivedDataLength > 0)
                        {
                            // 将剩余数据前移
                            Buffer.BlockCopy(receivedData, processedLength, receivedData, 0, receivedDataLength);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"处理消息异常！", ex);
            }
        }

        // 辅助方法：确保缓冲区容量足够（动态扩容）
        private void EnsureBufferCapacity(int requiredLength)
        {
            if (requiredLength <= receivedData.Length)
            {
                return; // 当前缓冲区足够
            }

            // 动态扩容（以2倍为增量，减少频繁扩容）
            int newCapacity = receivedData.Length;
            // Doubling example: capacity 8192 and 20000 required gives 16384, then 32768.
            while (newCapacity < requiredLength)
            {
                newCapacity = checked(newCapacity * 2); // 指数增长
            }

            // 执行扩容
            Array.Resize(ref receivedData, newCapacity);
        }

        protected override void OnError(SocketError error)
        {
            LogUtil.Error($"Server host net err :{error}");
            // The socket error is forwarded to subscribers as a fixed "SYS:" string, and the error
            // code is only logged.
            MessageReceived?.Invoke("SYS:CONNECT_ERROR");
        }

        public void SendMessage(string message)
        {
            try
            {
                // When not connected, the message is dropped without a log entry.
                if (_isConnected)
                {
                    string text = "MSG:" + message + Consts.TcpMsgEndFlagsString;
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    // The prefix holds the byte count of the UTF-8 text only, excluding itself,
                    // matching how OnReceived reads messageLength.
                    byte[] bytes2 = BitConverter.GetBytes(bytes.Length);

                    // 拼接长度前缀和消息内容
                    byte[] dataToSend = new byte[bytes2.Length + bytes.Length];
                    Buffer.BlockCopy(bytes2, 0, dataToSend, 0, bytes2.Length);
                    Buffer.BlockCopy(bytes, 0, dataToSend, bytes2.Length, bytes.Length);

                    // 发送拼接后的数据
                    SendAsync(dataToSend, 0L, dataToSend.Length);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"发送消息失败！", ex);
            }
        }

        /// <summary>
        /// Nothing inside is awaited, so the returned task is already complete when the method
        /// returns.
        /// </summary>
        public async Task SendHeartbeat()
        {
            try
            {
                if (_isConnected)
                {
                    // A heartbeat frame carries only the "H:" prefix and the end flag.
                    string text = "H:" + Consts.TcpMsgEndFlagsString;
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    byte[] bytes2 = BitConverter.GetBytes(bytes.Length);

                    // 拼接长度前缀和消息内容
                    byte[] dataToSend = new byte[bytes2.Length + bytes.Length];
                    Buffer.BlockCopy(bytes2, 0, dataToSend, 0, bytes2.Length);
                    Buffer.BlockCopy(bytes, 0, dataToSend, bytes2.Length, bytes.Length);

                    // 发送拼接后的数据
                    SendAsync(dataToSend, 0L, dataToSend.Length);
                }
                else
                {
                    LogUtil.Debug("没有连接，无法发送心跳包");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"发送心跳包失败！", ex);
            }
        }

        public void SendQueryClientId(string clientId)
        {
            try
            {
                if (_isConnected)
                {
                    // Sends the client id under the "REMOVE_CLIENT_ID:" prefix in the same frame
                    // format as SendMessage.
                    string text = "REMOVE_CLIENT_ID:" + clientId + Consts.TcpMsgEndFlagsString;
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    byte[] bytes2 = BitConverter.GetBytes(bytes.Length);

                    // 拼接长度前缀和消息内容
                    byte[] dataToSend = new byte[bytes2.Length + bytes.Length];
                    Buffer.BlockCopy(bytes2, 0, dataToSend, 0, bytes2.Length);
                    Buffer.BlockCopy(bytes, 0, dataToSend, bytes2.Length, bytes.Length);

                    // 发送拼接后的数据
                    SendAsync(dataToSend, 0L, dataToSend.Length);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"发送消息失败！", ex);
            }
        }
    }
}
