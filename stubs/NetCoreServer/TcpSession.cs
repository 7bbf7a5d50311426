// Stand-in for NetCoreServer: TcpSession (one accepted connection of a TcpServer).
using System.Net.Sockets;

namespace NetCoreServer
{
    /// <summary>
    /// One client connection accepted by a <see cref="TcpServer"/>; override the handlers to
    /// react to it.
    /// </summary>
    public class TcpSession : IDisposable
    {
        private SocketChannel _channel;

        public TcpSession(TcpServer server)
        {
            Server = server;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public TcpServer Server { get; }
        public bool IsConnected => _channel != null && _channel.IsOpen;

        /// <summary>Closes the connection; OnDisconnected follows.</summary>
        public virtual bool Disconnect()
        {
            var channel = _channel;
            if (channel == null || !channel.IsOpen)
                return false;
            channel.Close();
            return true;
        }

        /// <summary>Queues the bytes for sending; false when not connected.</summary>
        public virtual bool SendAsync(byte[] buffer) => SendAsync(buffer, 0, buffer.Length);

        public virtual bool SendAsync(byte[] buffer, long offset, long size)
        {
            var channel = _channel;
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

        internal void Connect(Socket socket)
        {
            _channel = new SocketChannel(socket, Server.OptionReceiveBufferSize, OnReceived, OnError, Closed);
            Server.SessionConnected(this);
            OnConnected();
            _channel.Start();
        }

        private void Closed()
        {
            OnDisconnected();
            Server.SessionDisconnected(this);
        }
    }
}
