/*
 * Wraps a TCPClient to the local service. Incoming messages are fanned out to a locked,
 * duplicate-free handler list, while the connection, heartbeat, session handover and send calls
 * pass through to the client. The constructor subscribes to MessageReceived and DisconnectAndStop
 * unsubscribes before stopping, so dispatch runs only between those two calls.
 */
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Tcps;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 本地服务消息客户端：连接本地服务的 TCP 消息服务（服务端为 TcpServerHostTask），
    /// 收到的每条消息交给注册的处理方法（同一方法只处理一次），并负责心跳、会话号交还和发送
    /// </summary>
    internal class LocalMsgClient
    {
        private readonly TCPClient _client;
        private readonly object _handlerLock = new object();
        private readonly List<Action<string>> _handlers = new List<Action<string>>();

        /// <param name="ip">本地服务地址（取自离线配置）</param>
        /// <param name="port">本地服务端口</param>
        public LocalMsgClient(string ip, int port)
        {
            _client = new TCPClient(ip, port);
            _client.MessageReceived += OnMessageReceived;
        }

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected => _client.IsConnected;

        /// <summary>
        /// 注册消息适配处理（与 <see cref="Use"/> 同一处理方法只注册一次）
        /// </summary>
        public void UseAdapter(Action<string> handler) => AddHandler(handler);

        /// <summary>
        /// 注册消息处理
        /// </summary>
        public void Use(Action<string> handler) => AddHandler(handler);

        /// <summary>
        /// 开始连接（后台进行），返回是否已发起
        /// </summary>
        public bool ConnectAsync() => _client.ConnectAsync();

        /// <summary>
        /// 连接是否还活着：已连接且 10 秒内收到过服务端心跳
        /// </summary>
        public bool Ping() => _client.IsOnline;

        /// <summary>
        /// 发送心跳
        /// </summary>
        public Task SendHeartbeatAsync() => _client.SendHeartbeat();

        /// <summary>
        /// 收到服务端心跳回复
        /// </summary>
        public void OnHandle(DateTime heartbeatTime)
        {
            _client.HeartbeatTime = heartbeatTime;
        }

        /// <summary>
        /// 重连后把上一次的会话号交还服务端，让服务端移除旧会话
        /// </summary>
        public void OnConnect(string previousSessionId)
        {
            // A blank id means there is no earlier session to release, so nothing is sent.
            if (string.IsNullOrWhiteSpace(previousSessionId))
            {
                return;
            }
            _client.SendQueryClientId(previousSessionId);
        }

        /// <summary>
        /// 发送消息；消息带 "MSG:" 前缀时按原样发出（不重复加前缀）
        /// </summary>
        public void SendMessage(string message)
        {
            const string prefix = "MSG:";
            // The prefix is stripped before sending: "MSG:hello" goes out as "hello", while null
            // and unprefixed text pass through unchanged.
            _client.SendMessage(message != null && message.StartsWith(prefix, StringComparison.Ordinal) ? message.Substring(prefix.Length) : message);
        }

        /// <summary>
        /// 断开并停止（等到连接关闭）
        /// </summary>
        public void DisconnectAndStop()
        {
            // Unsubscribing first keeps messages that arrive during shutdown from reaching the
            // handlers.
            _client.MessageReceived -= OnMessageReceived;
            _client.StopClient();
        }

        private void AddHandler(Action<string> handler)
        {
            if (handler == null)
            {
                return;
            }
            lock (_handlerLock)
            {
                // Delegate equality compares target and method, so the same method on the same
                // instance, registered through either Use or UseAdapter, is kept only once.
                if (!_handlers.Contains(handler))
                {
                    _handlers.Add(handler);
                }
            }
        }

        private void OnMessageReceived(string message)
        {
            Action<string>[] handlers;
            lock (_handlerLock)
            {
                // Dispatching over a snapshot lets handlers be added during dispatch without
                // altering the list being iterated, and keeps the lock released while handlers
                // run.
                handlers = _handlers.ToArray();
            }
            foreach (var handler in handlers)
            {
                try
                {
                    handler(message);
                }
                catch (Exception ex)
                {
                    // A failing handler is logged, and the rest still receive the message.
                    LogUtil.Error("处理本地服务消息错误", ex);
                }
            }
        }
    }
}
