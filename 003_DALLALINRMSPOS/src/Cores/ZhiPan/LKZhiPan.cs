/*
 * Drives a tag reader through one HF_readerlib instance, connecting over TCP or a serial port
 * chosen from the settings, and offers tag inventory, block read and write, system info, EAS, AFI,
 * lock and quiet commands. Each tag operation first checks the link with EnsureConnected. A
 * nonzero library status becomes a message through GetStatusText and the base class's Fail, and
 * success clears LastError. A serial connection tries the configured port first, then the port
 * found by the previous auto-detection, then probes every port on the machine. The async wrappers
 * share one semaphore and run the synchronous methods on the thread pool.
 */
using HF_ReaderLib;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System.IO.Ports;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Cores.ZhiPan
{
    public class LKZhiPan : AbstractZhiPanReader
    {
        /// <summary>
        /// Taken from IntelligentConnectionModel. Connect uses TCP only when it equals 1 and the
        /// serial path for every other value.
        /// </summary>
        private readonly int _connectionMode;
        /// <summary>
        /// Timeout passed to every tag command in this class (inventory, block read and write,
        /// system info, EAS, AFI, lock, quiet), not only to Inventory.
        /// </summary>
        private const int DefaultInventoryTimeout = 3000;
        /// <summary>
        /// Antenna argument passed to each Inventory call.
        /// </summary>
        private const int AllAntenna = 255;
        /// <summary>
        /// Timeout for the GetInformation probe during serial auto-detection. Each port that opens
        /// but stays silent adds this wait to detection.
        /// </summary>
        private const int DetectTimeoutMs = 500;
        /// <summary>
        /// Fallback that ParseBaudRate returns when the setting is missing, non-numeric or not
        /// positive. It applies to the configured port as well as to detection.
        /// </summary>
        private const int DefaultDetectBaudRate = 19200;
        private readonly HF_ReaderLib.HF_readerlib _reader = new();
        /// <summary>
        /// Allows one holder at a time. Only the async wrappers acquire it, so direct calls to the
        /// synchronous methods are not serialized by it.
        /// </summary>
        private readonly SemaphoreSlim _hardwareLock = new(1, 1);
        /// <summary>
        /// Port found by the last successful auto-detection, tried before probing again. It is
        /// cleared when reopening it fails, so the next attempt rescans.
        /// </summary>
        private string _lastDetectedPort = string.Empty;

        public LKZhiPan(IntelligentSettingVModel setting) : base(setting)
        {
            _connectionMode = setting.IntelligentConnectionModel;
        }

        public override bool IsConnected
        {
            get
            {
                try
                {
                    // Either transport counts as connected, and a missing Com object counts as
                    // closed. Any exception from the library's properties reports disconnected
                    // instead of propagating.
                    return _reader.TcpIsConnection || (_reader.Com?.IsOpen ?? false);
                }
                catch
                {
                    return false;
                }
            }
        }

        public override bool Connect()
        {
            try
            {
                // Reconnecting starts by closing the current link. The result of Disconnect is not
                // checked before the new connection is attempted.
                if (IsConnected)
                    Disconnect();

                return _connectionMode == 1 ? ConnectTcp() : ConnectSerial();
            }
            catch (Exception ex)
            {
                return Fail(string.Concat("连接异常：", ex.Message));
            }
        }

        private bool ConnectTcp()
        {
            // Both address and port are required before the library is called. The port is passed
            // as the configured string, without parsing.
            if (string.IsNullOrWhiteSpace(Setting.IpAddress))
                return Fail("TCP 连接的主机地址不能为空");

            if (string.IsNullOrWhiteSpace(Setting.IpPort))
                return Fail("TCP 连接的端口不能为空");

            int result = _reader.TcpConnection(Setting.IpAddress, Setting.IpPort);
            // Return code 0 means success. Other codes are reported with their text from
            // GetStatusText.
            return result == 0 ? MarkSuccess() : Fail($"连接失败，错误码：{result}（{GetStatusText(result)}）");
        }

        private bool ConnectSerial()
        {
            // Example: a PortBaudRateSerial of "9600" gives 9600, while "" or "0" gives 19200.
            int baudRate = ParseBaudRate(Setting.PortBaudRateSerial);
            string port = NormalizeCom(Setting.OCMSerial);

            // An explicitly configured port wins. If it fails to open, the method fails with
            // diagnostics and does not fall back to the cached or auto-detected port.
            if (!string.IsNullOrEmpty(port))
            {
                int openRc = _reader.OpenPort(port, baudRate);
                if (openRc == 0)
                    return MarkSuccess();

                // Retries the same port with the standard SerialPort class, so the failure message
                // tells whether the operating system can open the port at all.
                string diag = NativeSerialOpenTest(port, baudRate);
                return Fail($"连接 {port} 失败，错误码：{openRc}（{GetStatusText(openRc)}）。{diag}");
            }

            // No port is configured, so the previous detection result is tried before a full scan.
            if (!string.IsNullOrEmpty(_lastDetectedPort))
            {
                if (_reader.OpenPort(_lastDetectedPort, baudRate) == 0)
                    return MarkSuccess();

                _lastDetectedPort = string.Empty;
            }

            // On success the probe leaves the detected port open, so no second OpenPort is needed
            // here.
            string detectedPort = DetectSerialPortWithProbe(baudRate, out string diagnostics);
            if (string.IsNullOrEmpty(detectedPort))
                return Fail(StringExtend.IsNullOrWhiteSpace(diagnostics) ? "未识别到智盘设备，请检查设备连接" : diagnostics);

            _lastDetectedPort = detectedPort;
            return MarkSuccess();
        }

        /// <summary>
        /// Shared success exit for the connect paths: clears LastError and returns true.
        /// </summary>
        private bool MarkSuccess()
        {
            LastError = string.Empty;
            return true;
        }

        /// <summary>
        /// Example: "3" becomes "COM3" and " com5 " becomes "com5", because the prefix test ignores
        /// case but keeps the original casing. Null or blank input gives an empty string, meaning
        /// no configured port.
        /// </summary>
        private static string NormalizeCom(string port)
        {
            if (string.IsNullOrWhiteSpace(port))
                return string.Empty;

            string trimmed = port.Trim();
            return trimmed.ToUpperInvariant().StartsWith("COM") ? trimmed : "COM" + trimmed;
        }

        /// <summary>
        /// Opens and immediately closes the port with 8 data bits, one stop bit and no parity. It
        /// returns text describing the outcome for the error message, and every exception is caught
        /// and turned into text.
        /// </summary>
        private static string NativeSerialOpenTest(string port, int baudRate)
        {
            try
            {
                using SerialPort sp = new(port, baudRate)
                {
                    DataBits = 8,
                    StopBits = StopBits.One,
                    Parity = Parity.None,
                    WriteTimeout = 1000,
                    ReadTimeout = 1000
                };
                sp.Open();
                sp.Close();
                return "原生 SerialPort 可打开，疑为 DLL 内部 SerialPort 实例残留占用或 .NET 兼容性问题";
            }
            catch (Exception ex)
            {
                return "原生 SerialPort 打开失败：[" + ex.GetType().Name + "] " + ex.Message;
            }
        }

        /// <summary>
        /// Probes each port name the system reports, in the order returned. A port counts as the
        /// reader only if the library opens it and GetInformation returns 0 within DetectTimeoutMs.
        /// The first such port is returned still open. Ports that open but do not answer are closed
        /// before the next one is tried.
        /// </summary>
        private string DetectSerialPortWithProbe(int baudRate, out string diagnostics)
        {
            diagnostics = string.Empty;
            string[] ports;

            try
            {
                ports = SerialPort.GetPortNames();
            }
            catch
            {
                return string.Empty;
            }

            if (ports.Length == 0)
                return string.Empty;

            foreach (string port in ports)
            {
                int openRc;
                try
                {
                    openRc = _reader.OpenPort(port, baudRate);
                }
                catch
                {
                    // An exception from OpenPort skips the port without recording diagnostics.
                    continue;
                }

                if (openRc != 0)
                {
                    string diag = NativeSerialOpenTest(port, baudRate);
                    // Overwritten for each failing port, so only the last open failure reaches the
                    // caller.
                    diagnostics = $"连接 {port} 失败，错误码：{openRc}（{GetStatusText(openRc)}）。{diag}";
                    continue;
                }

                bool detected;
                try
                {
                    HardwareInfo info = default;
                    // Only the status of this timed probe matters. The HardwareInfo it fills is
                    // discarded.
                    detected = _reader.GetInformation(out info, DetectTimeoutMs) == 0;
                }
                catch
                {
                    detected = false;
                }

                if (detected)
                    return port;

                // Close errors are ignored so the scan goes on. The shared _reader is closed
                // before the next port is opened on it.
                try { _reader.ClosePort(); } catch { }
            }

            return string.Empty;
        }

        public override bool Disconnect()
        {
            try
            {
                int code;
                // TCP is checked first. If neither transport is open there is nothing to close,
                // and the call succeeds with LastError cleared.
                if (_reader.TcpIsConnection)
                {
                    code = _reader.TcpClose();
                }
                else if (_reader.Com?.IsOpen ?? false)
                {
                    code = _reader.ClosePort();
                }
                else
                {
                    LastError = string.Empty;
                    return true;
                }

                if (code == 0)
                {
                    LastError = string.Empty;
                    return true;
                }
                // Close failure codes are reported without their GetStatusText description.
                return Fail($"断开连接失败，错误码：{code}");
            }
            catch (Exception ex)
            {
                return Fail("断开连接异常：" + ex.Message);
            }
        }

        public override List<ZhiPanTagInfo> Inventory()
        {
            // Every failure path returns this list empty, never null.
            List<ZhiPanTagInfo> result = new();
            if (!EnsureConnected())
                return result;

            try
            {
                List<string> uids = new();
                List<string> dsfids = new();
                List<string> manufacturers = new();
                List<string> antennaIds = new();
                // The library fills four parallel lists, one entry per tag found.
                int status = _reader.Inventory(DefaultInventoryTimeout, AllAntenna, ref uids, ref dsfids,
                                               ref manufacturers, ref antennaIds);
                if (status != 0)
                {
                    // Status -3 maps to the no-tag-in-field text. An empty field therefore returns
                    // an empty list without calling Fail, and LastError is left as it was rather
                    // than cleared.
                    if (status != -3)
                        Fail($"扫描标签失败，错误码：{status}（{GetStatusText(status)}）");
                    return result;
                }
                // The UID list drives the loop. A shorter companion list yields empty strings for
                // the missing positions instead of an index error.
                for (int i = 0; i < uids.Count; i++)
                    result.Add(new ZhiPanTagInfo
                    {
                        Uid = uids[i],
                        Dsfid = dsfids.Count > i ? dsfids[i] : string.Empty,
                        Manufacturer = manufacturers.Count > i ? manufacturers[i] : string.Empty,
                        AntennaId = antennaIds.Count > i ? antennaIds[i] : string.Empty
                    });
                LastError = string.Empty;
                return result;
            }
            catch (Exception ex)
            {
                Fail(string.Concat("扫描标签异常：", ex.Message));
                return result;
            }
        }

        public override ZhiPanResult ReadBlock(string uid, int blockIndex, int blockCount)
        {
            if (!EnsureConnected())
                return ZhiPanResult.Fail(LastError);

            if (blockCount <= 0)
                return ZhiPanResult.Fail("读取块数必须大于 0");

            try
            {
                // The library writes one string per requested block into this array.
                string[] addresses = new string[blockCount];
                int status = _reader.ReadMultBlock(uid, blockIndex, blockCount, ref addresses, 0, DefaultInventoryTimeout);
                if (status != 0)
                    return ZhiPanResult.Fail($"读取块失败，错误码：{status}（{GetStatusText(status)}）");

                System.Text.StringBuilder rawData = new System.Text.StringBuilder(blockCount * 8);
                // A string of 10 or more characters contributes its characters at positions 2 to 9
                // ("AB12345678" gives "12345678"). A shorter string is appended whole.
                foreach (string addr in addresses)
                    rawData.Append(addr.Length >= 10 ? addr.Substring(2, 8) : addr);

                LastError = string.Empty;
                return ZhiPanResult.Ok(rawData.ToString());
            }
            catch (Exception ex)
            {
                return ZhiPanResult.Fail(string.Concat("读取块异常：", ex.Message));
            }
        }

        public override bool WriteBlock(string uid, int blockIndex, string blockData)
            => WriteBlock(uid, blockIndex, blockData, out _);

        public bool WriteBlock(string uid, int blockIndex, string blockData, out int writtenBlockCount)
        {
            writtenBlockCount = 0;
            if (!EnsureConnected())
                return false;

            // Spaces anywhere are removed, and the rest must be ASCII digits. Unlike
            // ValidateBlockData, any length is accepted and split into blocks.
            string data = (blockData ?? string.Empty).Replace(" ", "").Trim();
            if (data.Length == 0)
                return Fail("写入数据不能为空");

            if (!IsNumericString(data))
                return Fail("写入数据必须为纯数字（0-9）");

            const int BytesPerBlock = 8;
            // Ceiling division: 9 digits give (9 + 7) / 8 = 2 blocks, and PadRight fills the data
            // to 16 characters with trailing '0'.
            int blckNum = (data.Length + BytesPerBlock - 1) / BytesPerBlock;
            string paddedData = data.PadRight(blckNum * BytesPerBlock, '0');

            // Each 8-character block becomes four 2-character entries, in order. For "123456789",
            // padded to "1234567890000000", the array is 12, 34, 56, 78, 90, 00, 00, 00.
            string[] addresses = new string[blckNum * 4];
            for (int i = 0; i < blckNum; i++)
                for (int j = 0; j < 4; j++)
                    addresses[i * 4 + j] = paddedData.Substring(i * BytesPerBlock + j * 2, 2);

            try
            {
                int status = _reader.WriteMultBlock(uid, blockIndex, blckNum, addresses, 0, DefaultInventoryTimeout);
                if (status != 0)
                    return Fail($"写入块失败，错误码：{status}（{GetStatusText(status)}）");

                // Set only after the library reports success, so callers see 0 on every failure.
                writtenBlockCount = blckNum;
                LastError = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                return Fail("写入块异常：" + ex.Message);
            }
        }

        public override ZhiPanTagInfo GetTagInfo(string uid)
        {
            if (!EnsureConnected())
                return null;

            try
            {
                string retUid = string.Empty, dsfid = string.Empty, afi = string.Empty;
                string memN = string.Empty, memSize = string.Empty, icRef = string.Empty;
                // A blank uid selects the overload without a UID argument; otherwise the given UID
                // is passed. In both cases the returned UID comes back in retUid.
                int status = string.IsNullOrWhiteSpace(uid)
                    ? _reader.GetBySystemInfo(ref retUid, ref dsfid, ref afi, ref memN, ref memSize, ref icRef, 0, DefaultInventoryTimeout)
                    : _reader.GetBySystemInfo(uid, ref retUid, ref dsfid, ref afi, ref memN, ref memSize, ref icRef, 0, DefaultInventoryTimeout);
                if (status != 0)
                {
                    Fail($"读取系统信息失败，错误码：{status}（{GetStatusText(status)}）");
                    // Failures return null, so callers must null-check and read LastError.
                    return null;
                }

                LastError = string.Empty;
                return new ZhiPanTagInfo
                {
                    Uid = retUid,
                    Dsfid = dsfid,
                    Afi = afi,
                    MemN = memN,
                    MemSize = memSize,
                    IcRef = icRef
                };
            }
            catch (Exception ex)
            {
                Fail(string.Concat("读取系统信息异常：", ex.Message));
                return null;
            }
        }

        /// <summary>
        /// After spaces are removed, the data must be nonempty, all ASCII digits, exactly 8
        /// characters long and not all zeros. Example: "1234 5678" passes, "12345" fails the length
        /// test and "00000000" fails the zero test.
        /// </summary>
        public override (bool Valid, string Error) ValidateBlockData(string blockData)
        {
            string dataCleaned = (blockData ?? string.Empty).Replace(" ", "").Trim();
            if (dataCleaned.Length == 0)
                return (false, "写入数据不能为空");

            if (!IsNumericString(dataCleaned))
                return (false, "写入数据必须为纯数字（0-9）");

            if(dataCleaned.Length != 8)
                return (false, $"蓝凯350L智盘要求菜品编码为{8}位数字");

            if (dataCleaned.Length > 8)
                return (false, $"写入数据不能超过 {8} 位数字");

            if (dataCleaned.PadRight(8, '0').All(c => c == '0'))
                return (false, "写入数据不能全为 0");

            return (true, string.Empty);
        }

        /// <summary>
        /// The EAS, AFI, lock and quiet commands share one pattern. Each requires a link, calls the
        /// library with 0 and DefaultInventoryTimeout, and turns the status into a result with
        /// CheckStatus.
        /// </summary>
        public bool SetEas(string uid)
        {
            if (!EnsureConnected())
                return false;

            try
            {
                int status = _reader.SetEAS(uid, 0, DefaultInventoryTimeout);
                return CheckStatus(status);
            }
            catch (Exception ex)
            {
                return Fail("设置 EAS 异常：" + ex.Message);
            }
        }

        public bool ResetEas(string uid)
        {
            if (!EnsureConnected())
                return false;

            try
            {
                int status = _reader.ReSetEAS(uid, 0, DefaultInventoryTimeout);
                return CheckStatus(status);
            }
            catch (Exception ex)
            {
                return Fail("重置 EAS 异常：" + ex.Message);
            }
        }

        public bool LockEas(string uid)
        {
            if (!EnsureConnected())
                return false;

            try
            {
                int status = _reader.LockByEAS(uid, 0, DefaultInventoryTimeout);
                return CheckStatus(status);
            }
            catch (Exception ex)
            {
                return Fail("锁定 EAS 异常：" + ex.Message);
            }
        }

        /// <summary>
        /// afi is passed to the library as given, with no format check here.
        /// </summary>
        public bool WriteAfi(string uid, string afi)
        {
            if (!EnsureConnected())
                return false;

            try
            {
                int status = _reader.WritebyAFI(uid, afi, 0, DefaultInventoryTimeout);
                return CheckStatus(status);
            }
            catch (Exception ex)
            {
                return Fail("写入 AFI 异常：" + ex.Message);
            }
        }

        /// <summary>
        /// blockCount is not range-checked here, unlike in ReadBlock.
        /// </summary>
        public bool LockBlock(string uid, int blockIndex, int blockCount)
        {
            if (!EnsureConnected())
                return false;

            try
            {
                int status = _reader.LockBlock(uid, blockIndex, blockCount, 0, DefaultInventoryTimeout);
                return CheckStatus(status);
            }
            catch (Exception ex)
            {
                return Fail("锁定块异常：" + ex.Message);
            }
        }

        public bool StayQuiet(string uid)
        {
            if (!EnsureConnected())
                return false;

            try
            {
                int status = _reader.StayQuiet(uid, 0, DefaultInventoryTimeout);
                return CheckStatus(status);
            }
            catch (Exception ex)
            {
                return Fail("置静默异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Uses the ref-parameter overload of GetInformation, not the timed HardwareInfo overload
        /// used during detection.
        /// </summary>
        public bool GetHardwareInfo(out string hardwareInfo)
        {
            hardwareInfo = string.Empty;
            if (!EnsureConnected())
                return false;

            try
            {
                string productDate = string.Empty, numAnt = string.Empty, power = string.Empty;
                string hwVer = string.Empty, fwVer = string.Empty, serialNum = string.Empty, other = string.Empty;
                int status = _reader.GetInformation(ref productDate, ref numAnt, ref power,
                                                    ref hwVer, ref fwVer, ref serialNum, ref other);
                if (status != 0)
                    return Fail($"获取硬件信息失败，错误码：{status}");

                // Joins the fields into labelled lines separated by CRLF.
                hardwareInfo = $"生产日期：{productDate}\r\n" +
                               $"通道数：{numAnt}\r\n" +
                               $"功率：{power}\r\n" +
                               $"硬件版本：{hwVer}\r\n" +
                               $"固件版本：{fwVer}\r\n" +
                               $"序列号：{serialNum}\r\n" +
                               $"其他：{other}";
                LastError = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                return Fail("获取硬件信息异常：" + ex.Message);
            }
        }
        #region 异步/同步桥接（WebView 跨线程调用必须走异步）

        /// <summary>WebView/JS 线程调用时必须走异步，硬件操作通过 Task.Run 在线程池线程中执行</summary>
        public override async Task<bool> ConnectAsync()
        {
            // Waiting on the semaphore before Task.Run stops concurrent async callers from running
            // two operations on the shared _reader at once. The finally block releases it even
            // when the operation throws.
            await _hardwareLock.WaitAsync();
            try { return await Task.Run(Connect); }
            finally { _hardwareLock.Release(); }
        }

        public override async Task<bool> DisconnectAsync()
        {
            await _hardwareLock.WaitAsync();
            try { return await Task.Run(Disconnect); }
            finally { _hardwareLock.Release(); }
        }

        public override async Task<List<ZhiPanTagInfo>> InventoryAsync()
        {
            await _hardwareLock.WaitAsync();
            try { return await Task.Run(Inventory); }
            finally { _hardwareLock.Release(); }
        }

        public override async Task<ZhiPanResult> ReadBlockAsync(string uid, int blockIndex, int blockCount)
        {
            await _hardwareLock.WaitAsync();
            try { return await Task.Run(() => ReadBlock(uid, blockIndex, blockCount)); }
            finally { _hardwareLock.Release(); }
        }

        public override async Task<bool> WriteBlockAsync(string uid, int blockIndex, string blockData)
        {
            await _hardwareLock.WaitAsync();
            // Calls the three-argument overload, so async callers do not get the written block
            // count.
            try { return await Task.Run(() => WriteBlock(uid, blockIndex, blockData)); }
            finally { _hardwareLock.Release(); }
        }

        public override async Task<ZhiPanTagInfo> GetTagInfoAsync(string uid)
        {
            await _hardwareLock.WaitAsync();
            try { return await Task.Run(() => GetTagInfo(uid)); }
            finally { _hardwareLock.Release(); }
        }
        #endregion


        #region 私有辅助方法

        /// <summary>
        /// Common guard. It returns true when a link exists, and otherwise returns the base class's
        /// Fail result with a connect-first message.
        /// </summary>
        private bool EnsureConnected()
        {
            if (IsConnected)
                return true;
            return Fail("读写器未连接，请先调用 Connect()");
        }

        /// <summary>
        /// Status 0 means success with LastError cleared. Any other code goes to Fail together with
        /// its text.
        /// </summary>
        private bool CheckStatus(int status)
        {
            if (status == 0)
            {
                LastError = string.Empty;
                return true;
            }
            return Fail($"操作失败，错误码：{status}（{GetStatusText(status)}）");
        }

        private string GetStatusText(int status)
        {
            // Translates library status codes into messages for error text. An unlisted code keeps
            // its number in the message.
            return status switch
            {
                0 => "操作成功",
                -1 => "操作失败",
                -2 => "不支持指令",
                -3 => "场内无标签",
                -4 => "标签已被锁",
                -5 => "获取随机数错误",
                -6 => "密码验证错误",
                -7 => "环境噪音过大",
                -8 => "超时",
                -9 => "未知错误",
                _ => $"未知状态码：{status}"
            };
        }

        /// <summary>解析波特率配置值，无效时返回默认波特率</summary>
        private static int ParseBaudRate(string value)
            => int.TryParse(value, out int baud) && baud > 0 ? baud : DefaultDetectBaudRate;

        /// <summary>
        /// Accepts only '0' to '9', so full-width and other Unicode digits are rejected. Null or
        /// empty input returns false.
        /// </summary>
        private static bool IsNumericString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            foreach (char ch in value)
            {
                if (ch < '0' || ch > '9')
                    return false;
            }
            return true;
        }
        #endregion
    }
}
