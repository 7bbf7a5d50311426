using System.Net.Sockets;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Print.PrinterService
{
    /// <summary>
    /// 网口打印机
    /// </summary>
    public class NetPrinter
    {
        /// <summary>
        /// 打印机信息（IP、联系打印端口、连接测试端口）
        /// </summary>
        public BiPrinterInfo PrinterInfo { get; set; }

        /// <summary>
        /// 检测打印机状态：能在超时内连上连接测试端口（未设置时用联系打印端口）为空闲
        /// </summary>
        /// <param name="timeoutSeconds">超时（秒）</param>
        public async Task<PrinterStatus> GetStatus(int timeoutSeconds)
        {
            if (PrinterInfo == null || string.IsNullOrWhiteSpace(PrinterInfo.NetPrinterIp)) return PrinterStatus.Unknown;
            var port = PrinterInfo.NetTestPort > 0 ? PrinterInfo.NetTestPort : (PrinterInfo.NetMsgPort > 0 ? PrinterInfo.NetMsgPort : PrinterSender.DefaultNetPort);
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(Math.Max(1, timeoutSeconds)));
            using var client = new TcpClient();
            try
            {
                await client.ConnectAsync(PrinterInfo.NetPrinterIp.Trim(), port, cts.Token).ConfigureAwait(false);
                return client.Connected ? PrinterStatus.Idle : PrinterStatus.Faild;
            }
            catch (OperationCanceledException)
            {
                return PrinterStatus.TimedOut;
            }
            catch (SocketException)
            {
                return PrinterStatus.Faild;
            }
        }
    }
}
