// Stand-in for NetCoreServer: one connected socket's receive loop and ordered send queue, shared by TcpClient and TcpSession.
using System.Net.Sockets;
using System.Threading.Channels;

namespace NetCoreServer
{
    /// <summary>
    /// Runs the receive loop of a connected socket and sends queued buffers in the order they
    /// were queued; reports data, errors and the close through the callbacks.
    /// </summary>
    internal sealed class SocketChannel
    {
        private readonly Socket _socket;
        private readonly Channel<byte[]> _sendQueue = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
        private readonly Action<byte[], long, long> _onReceived;
        private readonly Action<SocketError> _onError;
        private readonly Action _onClosed;
        private int _closed;

        public SocketChannel(Socket socket, int receiveBufferSize, Action<byte[], long, long> onReceived, Action<SocketError> onError, Action onClosed)
        {
            _socket = socket;
            _onReceived = onReceived;
            _onError = onError;
            _onClosed = onClosed;
            ReceiveBufferSize = receiveBufferSize;
        }

        public int ReceiveBufferSize { get; }

        public bool IsOpen => Volatile.Read(ref _closed) == 0;

        /// <summary>Starts the receive and send loops.</summary>
        public void Start()
        {
            _ = Task.Run(ReceiveLoop);
            _ = Task.Run(SendLoop);
        }

        /// <summary>Queues a copy of buffer[offset..offset+size) for sending; false when closed.</summary>
        public bool Enqueue(byte[] buffer, long offset, long size)
        {
            if (!IsOpen)
                return false;
            if (size == 0)
                return true;
            var copy = new byte[size];
            Buffer.BlockCopy(buffer, (int)offset, copy, 0, (int)size);
            return _sendQueue.Writer.TryWrite(copy);
        }

        /// <summary>Shuts the socket down; the close is reported once.</summary>
        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;
            _sendQueue.Writer.TryComplete();
            try { _socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { } catch (ObjectDisposedException) { }
            _socket.Close();
            _onClosed();
        }

        private async Task ReceiveLoop()
        {
            var buffer = new byte[ReceiveBufferSize];
            while (IsOpen)
            {
                int read;
                try
                {
                    read = await _socket.ReceiveAsync(buffer, SocketFlags.None).ConfigureAwait(false);
                }
                catch (SocketException ex)
                {
                    if (IsOpen)
                        ReportError(ex.SocketErrorCode);
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                if (read == 0)
                    break; // the peer closed the connection
                _onReceived(buffer, 0, read);
            }
            Close();
        }

        private async Task SendLoop()
        {
            try
            {
                await foreach (var data in _sendQueue.Reader.ReadAllAsync().ConfigureAwait(false))
                {
                    int sent = 0;
                    while (sent < data.Length)
                        sent += await _socket.SendAsync(new ArraySegment<byte>(data, sent, data.Length - sent), SocketFlags.None).ConfigureAwait(false);
                }
            }
            catch (SocketException ex)
            {
                if (IsOpen)
                    ReportError(ex.SocketErrorCode);
                Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void ReportError(SocketError error)
        {
            // As in NetCoreServer, a connection reset or abort is an ordinary close, not an error.
            if (error == SocketError.ConnectionAborted || error == SocketError.ConnectionReset ||
                error == SocketError.OperationAborted || error == SocketError.Shutdown)
                return;
            _onError(error);
        }
    }
}
