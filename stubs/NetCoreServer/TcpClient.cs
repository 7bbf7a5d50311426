// Stand-in for NetCoreServer: TcpClient (connects to a server; override OnConnected/OnDisconnected/OnReceived/OnError).
using System.Net;
using System.Net.Sockets;

namespace NetCoreServer
{
    /// <summary>
    /// TCP client: connect, send asynchronously in order, and receive through the overridable
    /// handlers.
    /// </summary>
    public class TcpClient : IDisposable
    {
        private readonly object _lock = new object();
        private SocketChannel _channel;
        private bool _connecting;

        public TcpClient(string address, int port)
            : this(new IPEndPoint(IPAddress.Parse(address), port))
        {
            Address = address;
        }

        public TcpClient(IPAddress address, int port)
            : this(new IPEndPoint(address, port))
        {
        }

        public TcpClient(IPEndPoint endpoint)
        {
            Endpoint = endpoint;
            Address = endpoint.Address.ToString();
            Port = endpoint.Port;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Address { get; }
        public int Port { get; }
        public EndPoint Endpoint { get; }

        /// <summary>Size of the buffer one read fills (bytes).</summary>
        public int OptionReceiveBufferSize { get; set; } = 8192;

        public bool IsConnecting { get { lock (_lock) return _connecting; } }

        public bool IsConnected
        {
            get { lock (_lock) return _channel != null && _channel.IsOpen; }
        }

        /// <summary>Connects and blocks until connected or failed.</summary>
        public virtual bool Connect()
        {
            var socket = BeginConnect();
            if (socket == null)
                return false;
            try
            {
                socket.Connect(Endpoint);
            }
            catch (SocketException ex)
            {
                FailConnect(socket, ex.SocketErrorCode);
                return false;
            }
            Connected(socket);
            return true;
        }

        /// <summary>Starts connecting in the background; OnConnected or OnError tells the outcome.</summary>
        public virtual bool ConnectAsync()
        {
            var socket = BeginConnect();
            if (socket == null)
                return false;
            _ = Task.Run(async () =>
            {
                try
                {
                    await socket.ConnectAsync(Endpoint).ConfigureAwait(false);
                }
                catch (SocketException ex)
                {
                    FailConnect(socket, ex.SocketErrorCode);
                    return;
                }
                Connected(socket);
            });
            return true;
        }

        /// <summary>Closes the connection; OnDisconnected follows.</summary>
        public virtual bool Disconnect()
        {
            SocketChannel channel;
            lock (_lock)
                channel = _channel;
            // While a connect is still pending there is no channel yet, so this stub returns false
            // and lets the attempt finish; NetCoreServer's Disconnect also cancels a pending
            // connect.
            if (channel == null || !channel.IsOpen)
                return false;
            channel.Close();
            return true;
        }

        public virtual bool DisconnectAsync() => Disconnect();

        public virtual bool Reconnect()
        {
            if (!Disconnect())
                return false;
            return Connect();
        }

        public virtual bool ReconnectAsync()
        {
            if (!DisconnectAsync())
                return false;
            return ConnectAsync();
        }

        /// <summary>Queues the bytes for sending; false when not connected.</summary>
        public virtual bool SendAsync(byte[] buffer) => SendAsync(buffer, 0, buffer.Length);

        public virtual bool SendAsync(byte[] buffer, long offset, long size)
        {
            SocketChannel channel;
            lock (_lock)
                channel = _channel;
            return channel != null && channel.Enqueue(buffer, offset, size);
        }

        protected virtual void OnConnected() { }
        protected virtual void OnDisconnected() { }
        protected virtual void OnReceived(byte[] buffer, long offset, long size) { }
        protected virtual void OnError(SocketError error) { }

        public void Dispose()
        {
            Disconnect();
            GC.SuppressFinalize(this);
        }

        private Socket BeginConnect()
        {
            lock (_lock)
            {
                if (_connecting || (_channel != null && _channel.IsOpen))
                    return null;
                _connecting = true;
            }
            // The socket here always has Nagle's algorithm off, whereas NetCoreServer sets NoDelay
            // only when OptionNoDelay is true, and OptionNoDelay defaults to false.
            return new Socket(Endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
        }

        private void FailConnect(Socket socket, SocketError error)
        {
            socket.Close();
            lock (_lock)
                _connecting = false;
            OnError(error);
        }

        private void Connected(Socket socket)
        {
            var channel = new SocketChannel(socket, OptionReceiveBufferSize, OnReceived, OnError, OnDisconnected);
            lock (_lock)
            {
                _channel = channel;
                _connecting = false;
            }
            OnConnected();
            channel.Start();
        }
    }
}
