/*
 * Wraps a SerialPort for devices such as scales. Open builds and opens the port from text
 * settings, then starts ReadLoop on a thread-pool task; ReadLoop polls BytesToRead and hands each
 * chunk to OnBytesReceived. If a reader is given, for example a SteelyardReadUtil method, chunks
 * are collected in _buffer and split into frames; without a reader each chunk is raised as it
 * arrives. Open, Close and the read task swap _port, _readCts, _reader and _buffer under _lock,
 * and Open calls Close first. ReceiveDataEvent and DataReceived both fire for each block, on the
 * background thread, not on the caller's thread.
 */
using System.IO.Ports;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 串口收到数据的参数
    /// </summary>
    public class SerialPortEventArgs : EventArgs
    {
        public SerialPortEventArgs(byte[] receivedBytes)
        {
            // A null array becomes an empty one, so handlers can read Length without checking for
            // null.
            ReceivedBytes = receivedBytes ?? Array.Empty<byte>();
        }

        /// <summary>
        /// 收到的字节
        /// </summary>
        public byte[] ReceivedBytes { get; }
    }

    /// <summary>
    /// 串口封装（电子秤等设备）：打开、发送、后台读取；
    /// 打开时给出帧解析方法（见 SteelyardReadUtil）则按帧通知，否则按收到的数据块通知
    /// </summary>
    public class SerialPortExtension
    {
        /// <summary>
        /// 后台读取的间隔
        /// </summary>
        private const int ReadIntervalMilliseconds = 20;

        /// <summary>
        /// 等待完整帧时最多累积的字节数
        /// </summary>
        private const int MaxBufferLength = 4096;

        /// <summary>
        /// This lock guards the swap of _port, _readCts, _reader and _buffer between Open, Close,
        /// Send and the read task.
        /// </summary>
        private readonly object _lock = new object();
        private SerialPort _port;
        private string _portName;
        private int _baudRate = 9600;
        private CancellationTokenSource _readCts;
        /// <summary>
        /// The frame parser. It gets the pending bytes and a callback, and calls the callback once
        /// for each complete frame, passing the bytes that follow that frame.
        /// </summary>
        private Action<byte[], Action<byte[]>> _reader;
        /// <summary>
        /// Holds the bytes left after the last complete frame until more data arrives. Open and
        /// Close reset it.
        /// </summary>
        private byte[] _buffer = Array.Empty<byte>();

        public SerialPortExtension()
        {
        }

        /// <param name="portName">端口名，例如 COM3</param>
        /// <param name="baudRate">波特率</param>
        public SerialPortExtension(string portName, int baudRate)
        {
            // Only the parameterless Open uses these two values.
            _portName = portName;
            _baudRate = baudRate;
        }

        /// <summary>
        /// 收到数据：有帧解析方法时为一个完整帧，否则为收到的数据块
        /// </summary>
        public event Action<byte[]> ReceiveDataEvent;

        /// <summary>
        /// 收到数据（同 ReceiveDataEvent，以事件参数形式）
        /// </summary>
        public event EventHandler<SerialPortEventArgs> DataReceived;

        /// <summary>
        /// 端口是否已打开
        /// </summary>
        public bool IsOpen
        {
            get
            {
                lock (_lock)
                {
                    // A null port, meaning never opened or already closed, reads as false.
                    return _port?.IsOpen == true;
                }
            }
        }

        #region 打开与关闭

        /// <summary>
        /// 按构造时的端口与波特率打开（8 位数据、1 位停止、无校验），收到的数据块直接通知
        /// </summary>
        public bool Open() => Open(_portName, _baudRate.ToString(), "8", "1", "0", "None", null, null);

        /// <summary>
        /// 打开串口并开始后台读取；已打开时先关闭再按新参数打开
        /// </summary>
        /// <param name="portName">端口名</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="stopBits">停止位（StopBits 的数值或名称，1 为 One）</param>
        /// <param name="handshake">握手（Handshake 的数值或名称，0 为 None）</param>
        /// <param name="parity">校验（Parity 的名称或数值，例如 None）</param>
        /// <param name="reader">帧解析方法：传入累积的数据，找到完整帧时回调剩余数据；null 时按数据块通知</param>
        /// <param name="cancellationToken">取消后停止后台读取</param>
        /// <returns>是否打开成功</returns>
        public bool Open(string portName, string baudRate, string dataBits, string stopBits, string handshake, string parity,
            Action<byte[], Action<byte[]>> reader, CancellationTokenSource cancellationToken = null)
        {
            try
            {
                // This check runs before Close, so a blank name leaves a port that is already open
                // untouched.
                if (string.IsNullOrWhiteSpace(portName))
                {
                    LogUtil.Error("打开串口失败：未设置端口");
                    return false;
                }
                // Closing first cancels the previous read loop and releases the old port before
                // the same name can be opened again.
                Close();
                // ParseEnum makes StopBits, Handshake and Parity fall back to One, None and None.
                // The 500 ms timeouts limit how long a Read or Write can block.
                var port = new SerialPort(portName.Trim(), TryConvertUtil.ToInt(baudRate, 9600))
                {
                    DataBits = TryConvertUtil.ToInt(dataBits, 8),
                    StopBits = ParseEnum(stopBits, StopBits.One),
                    Handshake = ParseEnum(handshake, Handshake.None),
                    Parity = ParseEnum(parity, Parity.None),
                    ReadTimeout = 500,
                    WriteTimeout = 500,
                };
                // If this throws, nothing has been stored yet, so the catch logs the error and the
                // instance stays closed.
                port.Open();

                // With a linked source, cancelling the caller's source also stops the loop, while
                // Close can cancel the loop without cancelling the caller's source.
                var readCts = cancellationToken != null
                    ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken.Token)
                    : new CancellationTokenSource();
                // These fields are set together, so OnBytesReceived and Close never see a new port
                // paired with an old reader or buffer.
                lock (_lock)
                {
                    _port = port;
                    _portName = port.PortName;
                    _baudRate = port.BaudRate;
                    _reader = reader;
                    _buffer = Array.Empty<byte>();
                    _readCts = readCts;
                }
                // The loop receives this port and token as arguments. A later Open that replaces
                // _port therefore ends the old loop through its own token and does not redirect
                // it.
                _ = Task.Run(() => ReadLoop(port, readCts.Token));
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error($"打开串口失败：{portName}", ex);
                return false;
            }
        }

        /// <summary>
        /// Numbers are tried first: "1" gives StopBits.One and "0" gives Handshake.None. Otherwise
        /// the value is parsed as a name, ignoring case, so "none" gives Parity.None. A blank value
        /// gives the default.
        /// </summary>
        private static T ParseEnum<T>(string value, T defaultValue) where T : struct, Enum
        {
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;
            if (int.TryParse(value, out var n) && Enum.IsDefined(typeof(T), n)) return (T)Enum.ToObject(typeof(T), n);
            return Enum.TryParse<T>(value.Trim(), true, out var r) ? r : defaultValue;
        }

        /// <summary>
        /// 停止读取并关闭端口
        /// </summary>
        public void Close()
        {
            SerialPort port;
            CancellationTokenSource readCts;
            // The fields are copied and cleared under the lock; cancelling and closing the port
            // happen outside it.
            lock (_lock)
            {
                port = _port;
                readCts = _readCts;
                _port = null;
                _readCts = null;
                _buffer = Array.Empty<byte>();
            }
            try
            {
                // Cancelling wakes ReadLoop out of Task.Delay, and it leaves through the
                // OperationCanceledException branch.
                readCts?.Cancel();
                readCts?.Dispose();
            }
            catch (ObjectDisposedException)
            {
                // 外部的取消源已释放
            }
            try
            {
                if (port != null)
                {
                    // Once the port is closed, a ReadLoop call still in progress fails with
                    // InvalidOperationException or ObjectDisposedException and ends there.
                    if (port.IsOpen) port.Close();
                    port.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("关闭串口失败", ex);
            }
        }

        #endregion

        #region 发送

        /// <summary>
        /// 发送字节，端口未打开或发送出错返回 false
        /// </summary>
        public bool Send(byte[] bytes)
        {
            try
            {
                SerialPort port;
                lock (_lock)
                {
                    port = _port;
                }
                if (port == null || !port.IsOpen || bytes == null) return false;
                // Writing happens outside the lock, so a write that waits up to WriteTimeout does
                // not block Close or the reader. A timeout lands in the catch and returns false.
                port.Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error("串口发送失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 清空发送缓冲区
        /// </summary>
        public void DiscardOutBuffer()
        {
            try
            {
                lock (_lock)
                {
                    if (_port?.IsOpen == true) _port.DiscardOutBuffer();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("清空串口发送缓冲失败", ex);
            }
        }

        #endregion

        #region 读取

        private async Task ReadLoop(SerialPort port, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (!port.IsOpen) break;
                    // Reads everything that is waiting in one call.
                    var count = port.BytesToRead;
                    if (count > 0)
                    {
                        var chunk = new byte[count];
                        var read = port.Read(chunk, 0, count);
                        // Read can return fewer bytes than requested; in that case only the filled
                        // part is copied.
                        if (read > 0) OnBytesReceived(read == count ? chunk : chunk.AsSpan(0, read).ToArray());
                        // After data is read, the loop goes round without a delay, so a burst is
                        // drained back to back. The 20 ms wait applies only when no data is
                        // waiting.
                        continue;
                    }
                    await Task.Delay(ReadIntervalMilliseconds, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is ObjectDisposedException)
                {
                    // 端口已关闭
                    break;
                }
                catch (Exception ex)
                {
                    // Any other error is logged and the loop waits 200 ms before polling again, so
                    // a repeating error does not spin.
                    LogUtil.Error("串口读取异常", ex);
                    try
                    {
                        await Task.Delay(ReadIntervalMilliseconds * 10, token);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 处理收到的数据块：有帧解析方法时累积后逐帧通知，否则直接通知
        /// </summary>
        internal void OnBytesReceived(byte[] chunk)
        {
            // _reader is copied once so this chunk uses a single parser even if Open replaces it.
            var reader = _reader;
            if (reader == null)
            {
                Raise(chunk);
                return;
            }
            var frames = new List<byte[]>();
            lock (_lock)
            {
                var buffer = _buffer.Append(chunk);
                // The parser may call back several times. Each call cuts the consumed prefix off
                // the local buffer.
                reader(buffer, rest =>
                {
                    rest ??= Array.Empty<byte>();
                    // Example: a 40-byte buffer holds a 15-byte frame, 2 stray bytes, another
                    // 15-byte frame and 8 more bytes. The first callback has rest.Length 25, so
                    // used is 15. The second has rest.Length 8, so used is 17, and the 2 stray
                    // bytes are delivered at the front of that frame.
                    var used = buffer.Length - rest.Length;
                    if (used > 0) frames.Add(buffer.AsSpan(0, used).ToArray());
                    buffer = rest;
                });
                // 长时间找不到完整帧（接错设备或波特率不对）时丢弃累积的数据，避免无限增长
                if (buffer.Length > MaxBufferLength)
                {
                    LogUtil.Warn($"串口数据累积超过 {MaxBufferLength} 字节仍无完整帧，已丢弃");
                    buffer = Array.Empty<byte>();
                }
                // Whatever no frame consumed waits here for the next chunk.
                _buffer = buffer;
            }
            // Handlers run after the lock is released, so time spent in them does not hold up
            // Open, Close, Send or IsOpen on other threads.
            foreach (var frame in frames) Raise(frame);
        }

        private void Raise(byte[] bytes)
        {
            try
            {
                // If a ReceiveDataEvent handler throws, DataReceived is skipped for that block.
                // The exception is logged and does not reach ReadLoop.
                ReceiveDataEvent?.Invoke(bytes);
                DataReceived?.Invoke(this, new SerialPortEventArgs(bytes));
            }
            catch (Exception ex)
            {
                LogUtil.Error("串口数据处理异常", ex);
            }
        }

        #endregion
    }
}
