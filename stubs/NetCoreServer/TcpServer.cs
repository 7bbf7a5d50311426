// Stand-in for NetCoreServer: TcpServer (accepts clients, one TcpSession each from CreateSession).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

namespace NetCoreServer
{
    /// <summary>
    /// TCP server: listens on an endpoint and hands each accepted connection to a session made by
    /// <see cref="CreateSession"/>.
    /// </summary>
    public class TcpServer : IDisposable
    {
        /// <summary>
        /// ReuseAddress is always set on the listener here. NetCoreServer sets it only when
        /// OptionReuseAddress is true, and that option is false by default.
        /// </summary>
        private readonly object _lock = new object();
        private readonly ConcurrentDictionary<Guid, TcpSession> _sessions = new ConcurrentDictionary<Guid, TcpSession>();
        private Socket _listener;

        public TcpServer(IPAddress address, int port)
            : this(new IPEndPoint(address, port))
        {
        }

        public TcpServer(string address, int port)
            : this(new IPEndPoint(IPAddress.Parse(address), port))
        {
        }

        public TcpServer(IPEndPoint endpoint)
        {
            Endpoint = endpoint;
            Address = endpoint.Address.ToString();
            Port = endpoint.Port;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Address { get; }
        public int Port { get; private set; }
        public EndPoint Endpoint { get; private set; }

        /// <summary>Pending connections the listener queues.</summary>
        public int OptionAcceptorBacklog { get; set; } = 1024;

        /// <summary>Size of the buffer one session read fills (bytes).</summary>
        public int OptionReceiveBufferSize { get; set; } = 8192;

        public bool IsStarted { get { lock (_lock) return _listener != null; } }

        public long ConnectedSessions => _sessions.Count;

        /// <summary>Binds, listens and starts accepting; false when already started.</summary>
        public virtual bool Start()
        {
            Socket listener;
            lock (_lock)
            {
                if (_listener != null)
                    return false;
                listener = new Socket(Endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Bind(Endpoint);
                listener.Listen(OptionAcceptorBacklog);
                // Port 0 binds a free port; callers read the real one back.
                Endpoint = listener.LocalEndPoint;
                Port = ((IPEndPoint)listener.LocalEndPoint).Port;
                _listener = listener;
            }
            OnStarted();
            _ = Task.Run(() => AcceptLoop(listener));
            return true;
        }

        /// <summary>Stops accepting and disconnects every session; false when not started.</summary>
        public virtual bool Stop()
        {
            Socket listener;
            lock (_lock)
            {
                listener = _listener;
                if (listener == null)
                    return false;
                _listener = null;
            }
            listener.Close();
            DisconnectAll();
            OnStopped();
            return true;
        }

        public virtual bool Restart()
        {
            if (!Stop())
                return false;
            return Start();
        }

        /// <summary>Disconnects every connected session.</summary>
        public virtual bool DisconnectAll()
        {
            foreach (var session in _sessions.Values)
                session.Disconnect();
            return true;
        }

        /// <summary>Queues the bytes to every connected session.</summary>
        public virtual bool Multicast(byte[] buffer, long offset, long size)
        {
            foreach (var session in _sessions.Values)
                session.SendAsync(buffer, offset, size);
            return true;
        }

        public TcpSession FindSession(Guid id) => _sessions.TryGetValue(id, out var session) ? session : null;

        protected virtual TcpSession CreateSession() => new TcpSession(this);

        protected virtual void OnStarted() { }
        protected virtual void OnStopped() { }
        protected virtual void OnConnected(TcpSession session) { }
        protected virtual void OnDisconnected(TcpSession session) { }
        protected virtual void OnError(SocketError error) { }

        internal void SessionConnected(TcpSession session)
        {
            _sessions.TryAdd(session.Id, session);
            OnConnected(session);
        }

        internal void SessionDisconnected(TcpSession session)
        {
            _sessions.TryRemove(session.Id, out _);
            OnDisconnected(session);
        }

        public void Dispose()
        {
            Stop();
            GC.SuppressFinalize(this);
        }

        private async Task AcceptLoop(Socket listener)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return; // stopped
                }
                catch (SocketException ex)
                {
                    if (!IsStarted || ex.SocketErrorCode == SocketError.OperationAborted)
                        return;
                    OnError(ex.SocketErrorCode);
                    continue;
                }
                socket.NoDelay = true;
                var session = CreateSession();
                session.Connect(socket);
            }
        }
    }
}
