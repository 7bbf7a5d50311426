// Stand-in HF reader: carries the reader's frames over a TCP listener on 127.0.0.1 or over a serial line.
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;

namespace HFReaderStub
{
    /// <summary>
    /// Serves one <see cref="ReaderDevice"/> over TCP (<see cref="StartTcp"/>) or a serial line
    /// such as one end of a socat pty pair (<see cref="StartSerial"/>).
    /// </summary>
    public sealed class ReaderHost : IDisposable
    {
        private readonly ReaderDevice _device;
        private readonly CancellationTokenSource _stop = new();
        private TcpListener _listener;
        private SerialPort _serial;
        private readonly List<TcpClient> _clients = new();

        public ReaderHost(ReaderDevice device)
        {
            _device = device;
        }

        /// <summary>
        /// Port the TCP listener took (when started with port 0).
        /// </summary>
        public int Port { get; private set; }

        public void StartTcp(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public void StartSerial(string portName, int baudRate = 115200)
        {
            _serial = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One) { ReadTimeout = 100 };
            _serial.Open();
            Thread thread = new Thread(SerialLoop) { IsBackground = true, Name = "HFReaderStub serial" };
            thread.Start();
        }

        private async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(_stop.Token);
                }
                catch (Exception)
                {
                    return;
                }
                lock (_clients)
                    _clients.Add(client);
                _ = Task.Run(() => ServeClient(client));
            }
        }

        private async Task ServeClient(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                List<byte> pending = new();
                byte[] buf = new byte[4096];
                while (!_stop.IsCancellationRequested)
                {
                    int n;
                    try
                    {
                        n = await stream.ReadAsync(buf, _stop.Token);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    if (n == 0)
                        return;
                    pending.AddRange(buf.Take(n));
                    foreach (byte[] reply in Answer(pending, ReaderDevice.TcpPreamble))
                        await stream.WriteAsync(reply, _stop.Token);
                }
            }
        }

        private void SerialLoop()
        {
            List<byte> pending = new();
            byte[] buf = new byte[4096];
            while (!_stop.IsCancellationRequested)
            {
                int n;
                try
                {
                    n = _serial.Read(buf, 0, buf.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                pending.AddRange(buf.Take(n));
                foreach (byte[] reply in Answer(pending, ReaderDevice.SerialPreamble))
                    _serial.Write(reply, 0, reply.Length);
            }
        }

        /// <summary>
        /// Takes each whole request frame (DD 33 EF, length byte) off the front of the buffer and
        /// returns the replies; bytes before a preamble are dropped.
        /// </summary>
        private IEnumerable<byte[]> Answer(List<byte> pending, byte[] preamble)
        {
            List<byte[]> replies = new();
            while (pending.Count >= 4)
            {
                if (pending[0] != 0xDD || pending[1] != 0x33 || pending[2] != 0xEF || pending[3] < 9)
                {
                    pending.RemoveAt(0);
                    continue;
                }
                int length = pending[3];
                if (pending.Count < length)
                    break;
                byte[] frame = pending.Take(length).ToArray();
                pending.RemoveRange(0, length);
                replies.AddRange(_device.Handle(frame, preamble));
            }
            return replies;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener?.Stop();
            lock (_clients)
                foreach (TcpClient client in _clients)
                    client.Dispose();
            _serial?.Close();
        }
    }
}
