/*
 * Opens a serial-port connection to a configured electronic scale and starts polling it, or checks
 * from a settings screen that a scale's port can be opened. StartSerialPort picks a brand-specific
 * reader and receive handler from steelyardParam.Name, opens a SerialPortExtension, sends some
 * brands an initial byte command and starts a System.Timers.Timer whose Elapsed handler runs
 * Timer_Elapsed. It keeps its state in instance fields shared with the rest of the partial class:
 * StartingFlag, Status, steelyardParam, cancellationToken, serialPort and timer. TestSerialPort is
 * static, builds its own throwaway port and reports only problems through an AlertDialog.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using SharedBusinessObjects;
using System.IO.Ports;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 电子秤工具类
    /// </summary>
    public partial class WeightUtils
    {
        /// <summary>
        /// 启动电子秤
        /// </summary>
        public async Task<bool> StartSerialPort(SteelyardParam steelyardParam)
        {
            // Task.Delay(0) returns an already completed task, so the method carries on
            // synchronously and the await only keeps the method async.
            await Task.Delay(0);

            // Stays false unless a brand case's Open call succeeds; this is the value returned,
            // including after a caught exception.
            var result = false;

            try
            {
                // Guards against a second start. StartingFlag is set below and is not cleared
                // anywhere in this method, so once a start has got past the null check, every
                // later call returns false here.
                if (StartingFlag)
                {
                    return false;
                }

                // A null parameter means the scale is not configured. It returns before
                // StartingFlag is set, so a later call with real settings can still start.
                if (steelyardParam == null)
                {
                    Status = WeightStatusEnum.未启用;
                    LogUtil.Error("电子秤设置未启用，放弃启动");
                    return false;
                }

                StartingFlag = true;
                // Status begins as 异常 for every attempt. The success branches below do not change
                // it, so any other value has to be set outside this method.
                Status = WeightStatusEnum.异常;
                this.steelyardParam = steelyardParam;

                try
                {
                    // Cancels the source handed to the previous port's Open before a new one is
                    // made, so only the newest port gets a live token. An already cancelled source
                    // is skipped.
                    if (cancellationToken != null && !cancellationToken.IsCancellationRequested)
                    {
                        await cancellationToken.CancelAsync();
                    }

                    cancellationToken = new CancellationTokenSource();

                    // Two polling periods are used. Brands that get a command after opening poll
                    // at the configured Rate, and brands that get no command use a fixed 1000. The
                    // 凯士 brands start no timer at all.
                    var rate = steelyardParam.Rate;
                    var fixedInterval = 1000;

                    // A brand that matches no case falls through with result false and Status 异常,
                    // and nothing is logged.
                    switch (this.steelyardParam.Name)
                    {
                        case SteelyardBrandEnum.顶尖PS1X:
                            serialPort = new SerialPortExtension();
                            // Removing the handler before adding it keeps it attached at most
                            // once. On the freshly created instance the removal has nothing to
                            // take away.
                            serialPort.ReceiveDataEvent -= PS1XReceiveData;
                            serialPort.ReceiveDataEvent += PS1XReceiveData;
                            // The reader delegate is passed in with the port settings and the
                            // token. Only a true result starts the timer.
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PS1XReader, cancellationToken);
                            if (result)
                            {
                                // 顶尖PS1X sends nothing on opening, but still polls at the
                                // configured Rate.
                                RestartTimer(rate);
                                LogUtil.Info("打开顶尖PS1X端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开顶尖PS1X端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.凯士PRPLUS404:
                        case SteelyardBrandEnum.凯士PRPLUS216:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= CasPRPLUSReceiveData;
                            serialPort.ReceiveDataEvent += CasPRPLUSReceiveData;
                            // Both 凯士 models share one receive handler and differ only in the
                            // reader delegate chosen here.
                            Action<byte[], Action<byte[]>> casReader = this.steelyardParam.Name == SteelyardBrandEnum.凯士PRPLUS404
                                ? SteelyardReadUtil.CasPRPLUS404Reader
                                : SteelyardReadUtil.CasPRPLUS216Reader;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", casReader, cancellationToken);
                            // No timer is restarted for the 凯士 brands, so any timer left from an
                            // earlier start keeps running with its old interval.
                            if (result)
                            {
                                LogUtil.Info("打开凯士PRPLUS端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开凯士PRPLUS端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.顶尖PBX一秤主动发:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= PBXReceiveData;
                            serialPort.ReceiveDataEvent += PBXReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader, cancellationToken);
                            if (result)
                            {
                                // Uses PBXReaceiveData and PBXReader like 顶尖PBX, but sends no
                                // command and polls at the fixed 1000 instead of Rate.
                                RestartTimer(fixedInterval);
                                LogUtil.Info("打开顶尖PBX一秤主动发端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开顶尖PBX一秤主动发端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.顶尖PBX:
                        case SteelyardBrandEnum.顶尖OS2:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= PBXReceiveData;
                            serialPort.ReceiveDataEvent += PBXReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader, cancellationToken);
                            if (result)
                            {
                                // 顶尖PBX and 顶尖OS2 get this five-byte command once, right after a
                                // successful Open and before the timer starts.
                                serialPort.Send(new byte[] { 0x3C, 0x41, 0x4C, 0x3E, 0x09 });
                                RestartTimer(rate);
                                LogUtil.Info("打开顶尖PBX端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开顶尖PBX端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.大华ACS:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= DHACSReceiveData;
                            serialPort.ReceiveDataEvent += DHACSReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHACSReader, cancellationToken);
                            if (result)
                            {
                                // A single-byte command is sent before polling at Rate starts.
                                serialPort.Send(new byte[] { 0x50 });
                                RestartTimer(rate);
                                LogUtil.Info("打开大华ACS端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开大华ACS端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.大华ACS一A系列:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= DHACSASeriesReceiveData;
                            serialPort.ReceiveDataEvent += DHACSASeriesReceiveData;
                            // The 大华 A-series, 30Ab, 300Ab and 建宇 cases all use DHReader, each
                            // with its own receive handler, and poll at the fixed interval.
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader, cancellationToken);
                            if (result)
                            {
                                RestartTimer(fixedInterval);
                                LogUtil.Info("打开大华ACS-A系列端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开大华ACS-A系列端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.大华地磅:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= DHDBReceiveData;
                            serialPort.ReceiveDataEvent += DHDBReceiveData;
                            // 大华地磅 has its own reader and handler, sends no command and polls at
                            // the fixed interval.
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHDBReader, cancellationToken);
                            if (result)
                            {
                                RestartTimer(fixedInterval);
                                LogUtil.Info("打开大华地磅端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开大华地磅端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.大华ACS一30Ab:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= DHACS30AbReceiveData;
                            serialPort.ReceiveDataEvent += DHACS30AbReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader, cancellationToken);
                            if (result)
                            {
                                RestartTimer(fixedInterval);
                                LogUtil.Info("打开大华ACS一30Ab系列端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开大华ACS一30Ab系列端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.大华TCS一300Ab:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= DHTCS300AbReceiveData;
                            serialPort.ReceiveDataEvent += DHTCS300AbReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader, cancellationToken);
                            if (result)
                            {
                                RestartTimer(fixedInterval);
                                LogUtil.Info("打开大华TCS一300Ab系列端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开大华TCS一300Ab系列端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.耐克斯ADSP:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= ADSPReceiveData;
                            serialPort.ReceiveDataEvent += ADSPReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.ADSPReader, cancellationToken);
                            if (result)
                            {
                                // Like the 大华ACS case, one command byte is sent before the Rate
                                // timer starts.
                                serialPort.Send(new byte[] { 0x13 });
                                RestartTimer(rate);
                                LogUtil.Info("打开耐克斯ADSP端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开耐克斯ADSP端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.映拓:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= YTReceiveData;
                            serialPort.ReceiveDataEvent += YTReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.YTReader, cancellationToken);
                            if (result)
                            {
                                // Same pattern as 顶尖PBX, with a different five-byte command.
                                serialPort.Send(new byte[] { 0x3C, 0x59, 0x54, 0x3E, 0x09 });
                                RestartTimer(rate);
                                LogUtil.Info("打开映拓端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开映拓端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.建宇tcs一15:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= JYReceiveData;
                            serialPort.ReceiveDataEvent += JYReceiveData;
                            // Shares DHReader with the 大华 A-series models but routes received data
                            // to JYReceiveData.
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader, cancellationToken);
                            if (result)
                            {
                                RestartTimer(fixedInterval);
                                LogUtil.Info("打开建宇tcs一15系列端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开建宇tcs一15系列端口失败");
                            }
                            break;
                        case SteelyardBrandEnum.迪宝G系列:
                            serialPort = new SerialPortExtension();
                            serialPort.ReceiveDataEvent -= DBASCGReceiveData;
                            serialPort.ReceiveDataEvent += DBASCGReceiveData;
                            result = serialPort.Open(this.steelyardParam.Port, this.steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DBASCGReader, cancellationToken);
                            if (result)
                            {
                                // One command byte is sent, then polling at Rate starts.
                                serialPort.Send(new byte[] { 0x24 });
                                RestartTimer(rate);
                                LogUtil.Info("打开迪宝G系列端口");
                            }
                            else
                            {
                                Status = WeightStatusEnum.异常;
                                LogUtil.Info("打开迪宝G系列端口失败");
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from cancelling, opening, sending or starting the timer ends
                    // up here and sets Status to 异常. result still holds what Open returned, so a
                    // throw after a successful Open still returns true.
                    LogUtil.Error(ex, "打开电子秤端口失败");
                    Status = WeightStatusEnum.异常;
                }

                return result;
            }
            finally
            {
            }

            // Replaces any existing timer instead of reusing it. The old timer is stopped and
            // disposed, then a new one is created with the given interval in milliseconds, wired
            // to Timer_Elapsed and started, so only one timer from this class ticks at a time.
            void RestartTimer(int interval)
            {
                timer?.Stop();
                timer?.Dispose();
                timer = new System.Timers.Timer();
                timer.Interval = interval;
                // Removing the handler on a brand-new timer does nothing. Adding it afterwards
                // gives exactly one Elapsed subscription.
                timer.Elapsed -= Timer_Elapsed;
                timer.Elapsed += Timer_Elapsed;
                timer.Start();
            }
        }

        /// <summary>
        /// 测试电子秤
        /// </summary>
        public static async Task TestSerialPort(string balanceType, string balancePort, string balanceBaudRate, AlertDialog alertDialog)
        {
            // Completes at once, so the checks below run synchronously for the caller.
            await Task.Delay(0);

            // The three inputs are checked in order and only the first empty one is reported.
            // Whitespace-only strings pass these checks.
            if (string.IsNullOrEmpty(balanceType))
            {
                await alertDialog.Show("电子秤型号为空");
                return;
            }

            if (string.IsNullOrEmpty(balancePort))
            {
                await alertDialog.Show("电子秤端口为空");
                return;
            }

            if (string.IsNullOrEmpty(balanceBaudRate))
            {
                await alertDialog.Show("电子秤波特率为空");
                return;
            }

            try
            {
                // Enum.TryParse matches member names case-sensitively and also accepts numeric
                // strings. A number that is not a defined member parses successfully, matches no
                // case below, and ends the test with no message.
                if (!Enum.TryParse(balanceType, out SteelyardBrandEnum brandEnum))
                {
                    await alertDialog.Show($"电子秤型号【{balanceType}】不正确");
                    return;
                }

                // Local to this call, not the shared serialPort field, so testing never touches a
                // running scale connection. No receive handler is attached, so only opening and
                // sending are exercised.
                var serialPort = new SerialPortExtension();

                switch (brandEnum)
                {
                    case SteelyardBrandEnum.顶尖PS1X:
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                    case SteelyardBrandEnum.顶尖PBX:
                    case SteelyardBrandEnum.顶尖OS2:
                        // Open's return value is ignored here. The test counts as passed as long
                        // as nothing throws, because only exceptions and empty or invalid input
                        // produce a dialog.
                        if (brandEnum == SteelyardBrandEnum.顶尖PS1X)
                            serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.PS1XReader);
                        else
                            serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.PBXReader);
                        // All four 顶尖 models send this command in the test, while StartSerialPort
                        // sends it only for 顶尖PBX and 顶尖OS2.
                        serialPort.Send(new byte[] { 0x3C, 0x41, 0x4C, 0x3E, 0x09 });
                        break;
                    case SteelyardBrandEnum.大华ACS:
                        serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.DHACSReader);
                        serialPort.Send(new byte[] { 0x50 });
                        break;
                    // These four models open with DHReader and send nothing, which matches their
                    // start path.
                    case SteelyardBrandEnum.大华ACS一A系列:
                    case SteelyardBrandEnum.大华地磅:
                    case SteelyardBrandEnum.大华ACS一30Ab:
                    case SteelyardBrandEnum.大华TCS一300Ab:
                        serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.DHReader);
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.ADSPReader);
                        serialPort.Send(new byte[] { 0x13 });
                        break;
                    case SteelyardBrandEnum.映拓:
                        serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.YTReader);
                        serialPort.Send(new byte[] { 0x3C, 0x59, 0x54, 0x3E, 0x09 });
                        break;
                    case SteelyardBrandEnum.凯士PRPLUS404:
                    case SteelyardBrandEnum.凯士PRPLUS216:
                        // Only the reader differs between the two 凯士 models, and no command is
                        // sent, as in StartSerialPort.
                        if (brandEnum == SteelyardBrandEnum.凯士PRPLUS404)
                        {
                            serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.CasPRPLUS404Reader);
                        }
                        else
                        {
                            serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.CasPRPLUS216Reader);
                        }
                        break;
                    // Handled apart from the grouped 大华 cases, but it does the same thing: it
                    // opens with DHReader and sends nothing.
                    case SteelyardBrandEnum.建宇tcs一15:
                        serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.DHReader);
                        break;
                    // Sends the same single byte as the start path after opening.
                    case SteelyardBrandEnum.迪宝G系列:
                        serialPort.Open(balancePort, balanceBaudRate, "8", "1", "0", "None", SteelyardReadUtil.DBASCGReader);
                        serialPort.Send(new byte[] { 0x24 });
                        break;
                };
            }
            catch (Exception ex)
            {
                // An exception from opening or sending, for example a missing port or an
                // unparsable baud rate string, is shown with its message appended. Exceptions
                // thrown by the earlier validation dialogs are not caught.
                await alertDialog.Show("电子秤测试失败，" + ex.Message);
            }
        }
    }
}
