using System.Net.Sockets;
using System.Runtime.InteropServices;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Print
{
    /// <summary>
    /// 把打印指令送到打印机：网口打印机走 TCP（打印机的 IP 与联系打印端口）；
    /// USB 打印机直接写设备路径，驱动打印机走 Windows 打印后台（RAW 数据），这两种只在 Windows 上可用
    /// </summary>
    public static class PrinterSender
    {
        /// <summary>
        /// 网络打印机默认打印端口
        /// </summary>
        public const int DefaultNetPort = 9100;

        /// <summary>
        /// 连接/发送超时（毫秒）
        /// </summary>
        public static int TimeoutMilliseconds { get; set; } = 5000;

        /// <summary>
        /// 发送打印数据
        /// </summary>
        public static async Task SendAsync(BiPrinterInfo printer, IEnumerable<byte[]> data, CancellationToken cancellationToken = default)
        {
            if (printer == null) throw new ArgumentNullException(nameof(printer));
            switch ((PrinterConnectType)printer.ConnectType)
            {
                case PrinterConnectType.Net:
                    await SendTcpAsync(printer.NetPrinterIp, printer.NetMsgPort > 0 ? printer.NetMsgPort : DefaultNetPort, data, cancellationToken).ConfigureAwait(false);
                    break;
                case PrinterConnectType.Usb:
                    if (!OperatingSystem.IsWindows())
                    {
                        throw new PlatformNotSupportedException($"打印机[{printer.PrinterName}]为USB打印机，只能在Windows上打印");
                    }
                    // USB 打印机的设备Id为设备路径，直接写入设备
                    await WriteDeviceAsync(printer.DeviceId, data, cancellationToken).ConfigureAwait(false);
                    break;
                case PrinterConnectType.Driver:
                    if (!OperatingSystem.IsWindows())
                    {
                        throw new PlatformNotSupportedException($"打印机[{printer.PrinterName}]为驱动打印机，只能在Windows上打印");
                    }
                    WindowsRawPrinter.Send(printer.DeviceId.IsNullOrWhiteSpaceOr(printer.PrinterName), data);
                    break;
                default:
                    throw new NotSupportedException($"打印机[{printer.PrinterName}]连接方式未知：{printer.ConnectType}");
            }
        }

        /// <summary>
        /// TCP 发送到网络打印机
        /// </summary>
        public static async Task SendTcpAsync(string ip, int port, IEnumerable<byte[]> data, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(ip)) throw new ArgumentException("打印机IP为空");
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(TimeoutMilliseconds);
            using var client = new TcpClient();
            try
            {
                await client.ConnectAsync(ip.Trim(), port, cts.Token).ConfigureAwait(false);
                using var stream = client.GetStream();
                foreach (var bytes in data)
                {
                    if (bytes == null || bytes.Length == 0) continue;
                    await stream.WriteAsync(bytes, 0, bytes.Length, cts.Token).ConfigureAwait(false);
                }
                await stream.FlushAsync(cts.Token).ConfigureAwait(false);
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException($"连接打印机{ip}:{port}超时");
            }
        }

        /// <summary>
        /// 写入 USB 打印设备（设备路径）
        /// </summary>
        private static async Task WriteDeviceAsync(string devicePath, IEnumerable<byte[]> data, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(devicePath)) throw new ArgumentException("USB打印机设备路径为空");
            using var stream = new FileStream(devicePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            foreach (var bytes in data)
            {
                if (bytes == null || bytes.Length == 0) continue;
                await stream.WriteAsync(bytes, 0, bytes.Length, cancellationToken).ConfigureAwait(false);
            }
            await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        private static string IsNullOrWhiteSpaceOr(this string value, string other) => string.IsNullOrWhiteSpace(value) ? other : value;
    }

    /// <summary>
    /// Windows 打印后台 RAW 打印（winspool.drv）
    /// </summary>
    internal static class WindowsRawPrinter
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFO
        {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO di);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        internal static void Send(string printerName, IEnumerable<byte[]> data)
        {
            if (!OpenPrinter(printerName, out var handle, IntPtr.Zero))
            {
                throw new InvalidOperationException($"打开打印机[{printerName}]失败，错误码：{Marshal.GetLastWin32Error()}");
            }
            try
            {
                if (StartDocPrinter(handle, 1, new DOCINFO { pDocName = "POS", pDataType = "RAW" }) == 0)
                {
                    throw new InvalidOperationException($"打印机[{printerName}]开始打印失败，错误码：{Marshal.GetLastWin32Error()}");
                }
                try
                {
                    StartPagePrinter(handle);
                    foreach (var bytes in data)
                    {
                        if (bytes == null || bytes.Length == 0) continue;
                        if (!WritePrinter(handle, bytes, bytes.Length, out var written) || written != bytes.Length)
                        {
                            throw new InvalidOperationException($"打印机[{printerName}]写入失败，错误码：{Marshal.GetLastWin32Error()}");
                        }
                    }
                    EndPagePrinter(handle);
                }
                finally
                {
                    EndDocPrinter(handle);
                }
            }
            finally
            {
                ClosePrinter(handle);
            }
        }
    }
}
