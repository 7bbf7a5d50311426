/*
 * Reads weights from a serial-port scale and keeps the latest Weight and Status for the POS.
 * StartEngine opens the port from the parameter's Port and Baud and sends a start command that
 * depends on the model. It then picks one receive handler for that model and starts a one-second
 * timer. On each tick the timer sends that model's poll command, or only counts for models it does
 * not poll. Every receive handler resets the shared tick count, so several silent ticks in a row
 * turn Status into 异常 with Weight 0. The handlers build frames in shared byte buffers, convert the
 * ASCII weight, and set Status; replies tagged with byte 126 set the clear-zero, tare and
 * cash-drawer flags. CloseEngine disposes the timer, detaches the handler and closes the port.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using System.Diagnostics;
using System.Linq;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 称重工具类
    /// </summary>
    public partial class WeightUtils
    {
        /// <summary>
        /// 天平
        /// </summary>
        private SerialPortExtension serialPort;
        /// <summary>
        /// 天平清零结果
        /// </summary>
        private bool _clearZeroResult = false;
        /// <summary>
        /// 天平清零结果
        /// </summary>
        public bool ClearZeroResult { get => _clearZeroResult; }
        /// <summary>
        /// 去皮结果
        /// </summary>
        private bool _peelSkinResult = false;
        /// <summary>
        /// 去皮结果
        /// </summary>
        public bool PeelSkinResult { get => _peelSkinResult; }
        /// <summary>
        /// 开钱箱结果
        /// </summary>
        private bool _openCashBoxResult = false;
        /// <summary>
        /// 开钱箱结果
        /// </summary>
        public bool OpenCashBoxResult { get => _openCashBoxResult; }
        /// <summary>
        /// 定时器
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// 启动状态
        /// </summary>
        public bool StartingFlag { get; set; }
        /// <summary>
        /// 称重参数
        /// </summary>
        private SteelyardParam steelyardParam;
        /// <summary>
        /// 连续多少次未获取到重量
        /// </summary>
        private int ps1xQueryTimes = 0;

        /// <summary>
        /// 当前秤型号的串口数据解析（启动称重时按型号选定，关闭时移除）
        /// </summary>
        private EventHandler<SerialPortEventArgs> receiveHandler;

        /// <summary>
        /// 称重实例
        /// </summary>
        public static WeightUtils Instance
        {
            get
            {
                // The outer null check skips the lock once the instance exists. The inner check
                // under _lock stops two threads that both saw null from each creating one, so
                // every caller shares the same port, timer and buffers.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new WeightUtils();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 启动称重
        /// </summary>
        /// <param name="steelyardParam"></param>
        /// <returns></returns>
        public async Task<bool> StartEngine(SteelyardParam steelyardParam)
        {
            LogUtil.Info($"称重启动：<{steelyardParam.ToJsonString()}>");
            try
            {
                LogUtil.Info($"打开串口：<{steelyardParam.ToJsonString()}>");
                // The parameter is kept in the field because WeightUtils_Elapsed reads its Name on
                // every tick to choose the poll command.
                this.steelyardParam = steelyardParam;
                // The port and baud rate come from the param (Port, Baud).
                serialPort = new SerialPortExtension(this.steelyardParam.Port, this.steelyardParam.Baud);
                // An exception from opening the port or from any send below goes to the catch at
                // the end. StartEngine then returns false, and no handler or timer has been
                // attached.
                serialPort.Open();

                LogUtil.Info($"发送天平命令");
                var response = true;
                // Models with an empty case still count as started. Only a Name that has no case
                // reaches default, and that makes the start fail.
                switch (steelyardParam.Name)
                {
                    case SteelyardBrandEnum.迪宝G系列:
                        // This is the same single byte the timer sends on every tick for this
                        // model, so the first reading can come before the first tick.
                        byte[] bytes = { 36 };
                        serialPort.Send(bytes);
                        break;
                    case SteelyardBrandEnum.顶尖PS1X:
                        // 无需命令
                        break;
                    // PBX and OS2 share one command byte, and the timer sends the same byte again
                    // on each tick.
                    case SteelyardBrandEnum.顶尖PBX:
                    case SteelyardBrandEnum.顶尖OS2:
                        byte[] pbxCommand = { 17 };
                        serialPort.Send(pbxCommand);
                        break;
                    case SteelyardBrandEnum.大华ACS:
                        byte[] acsCommand = { 80 };
                        serialPort.Send(acsCommand);
                        break;
                    // These four models get the same start byte as 大华ACS. On timer ticks, however,
                    // WeightUtils_Elapsed only counts for them, so for these models the count is
                    // cleared only by data that arrives without further commands from this class.
                    case SteelyardBrandEnum.大华ACS一30Ab:
                    case SteelyardBrandEnum.大华ACS一A系列:
                    case SteelyardBrandEnum.大华TCS一300Ab:
                    case SteelyardBrandEnum.建宇tcs一15:
                        byte[] acsFamilyCommand = { 80 };
                        serialPort.Send(acsFamilyCommand);
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        // The three calls are awaited one after another, and each waits for its
                        // own reply flag. ClearZero alone can wait 5000 ms, so starting this model
                        // can take several seconds before the handler and timer below are set up.
                        await ClearZero();
                        await PeelSkin();
                        await OpenCashBox();
                        break;
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                        break;
                    case SteelyardBrandEnum.大华地磅:
                        // 大华地磅步需要发送命令
                        break;
                    case SteelyardBrandEnum.映拓:
                        break;
                    default:
                        // An unknown model leaves response false. The check below then logs the
                        // error and returns false before StartingFlag, the handler or the timer
                        // are set.
                        response = false;
                        break;
                }

                LogUtil.Info($"发送天平命令");
                if (!response)
                {
                    LogUtil.Error($"设置称重发送命令异常！");
                    return false;
                }
                // This line is reached only with response true, so StartingFlag becomes true here
                // and the if below is always taken.
                StartingFlag = response;
                if (response)
                {
                    // 设置监听事件：大华、建宇、迪宝各按自己的格式解析，其余（耐克斯ADSP 等）由 WeightUtils_DataReceived 解析
                    receiveHandler = steelyardParam.Name switch
                    {
                        SteelyardBrandEnum.大华ACS => WeightUtils_Receive_DaHuaACS,
                        SteelyardBrandEnum.大华ACS一A系列 => WeightUtils_Receive_DaHuaACSAOf,
                        SteelyardBrandEnum.大华ACS一30Ab => WeightUtils_Receive_DaHuaACS30AbOf,
                        SteelyardBrandEnum.大华TCS一300Ab => WeightUtils_Receive_DaHuaTCS300AbOf,
                        SteelyardBrandEnum.建宇tcs一15 => WeightUtils_Receive_DaHuaACS15Of,
                        SteelyardBrandEnum.大华地磅 => WeightUtils_Receive_DaHua_DaBangOf,
                        SteelyardBrandEnum.迪宝G系列 => WeightUtils_Receive_DiBaoG,
                        _ => WeightUtils_DataReceived
                    };
                    // The delegate is stored in receiveHandler so that CloseEngine can remove
                    // exactly this one. Models not listed in the switch above fall to
                    // WeightUtils_DataReceived, for example 顶尖PS1X, 顶尖PBX, 顶尖OS2, 耐克斯ADSP and 映拓.
                    serialPort.DataReceived += receiveHandler;
                    // 创建定时器（间隔1秒）
                    timer = new System.Timers.Timer(1000);
                    // A System.Timers.Timer raises Elapsed on a thread-pool thread, so ticks can
                    // overlap one another and the receive handlers. The _isQuerying check in
                    // WeightUtils_Elapsed drops a tick while the previous one is still running.
                    timer.Elapsed += WeightUtils_Elapsed; ;
                    // With AutoReset set to true, the timer fires every 1000 ms until it is
                    // disposed, rather than once.
                    timer.AutoReset = true; // 重启定时器
                    timer.Start();
                }
                return response;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "打开串口失败");
                return false;
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        /// <returns></returns>
        public async Task CloseEngine()
        {
            // With no port there is nothing to release, so calling CloseEngine before StartEngine,
            // or twice in a row, does nothing.
            if (serialPort != null)
            {
                // 关闭定时器
                if (timer != null)
                {
                    // Dispose stops further ticks. The field still refers to the disposed timer
                    // until the next StartEngine replaces it.
                    timer.Dispose();
                }

                // Removing the same delegate that StartEngine stored detaches whichever model
                // parser was chosen for this port.
                serialPort.DataReceived -= receiveHandler;
                serialPort.Close();
                // A tick already running sees null after this. Cases that send check for null and
                // skip both the send and the count, while the cases that only count keep counting.
                serialPort = null;
            }

            // The method has nothing to await; this line only keeps it awaitable as a Task for its
            // callers.
            await Task.CompletedTask;
        }

        /// <summary>
        /// 定时器事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightUtils_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A closed port ends the tick early, but a null port does not. The switch still runs,
            // and each case that sends checks for null itself.
            if (serialPort != null)
            {
                if (!serialPort.IsOpen)
                {
                    return;
                }
            }

            // If the previous tick has not finished, this one is dropped rather than sending a
            // second command. The flag is cleared in finally, so an exception cannot leave it set.
            if (_isQuerying)
                return;

            _isQuerying = true;
            // This timestamp feeds the duration check in finally.
            var queryTimespan = Stopwatch.GetTimestamp();
            try
            {
                // 发送取重量的命令
                switch (steelyardParam.Name)
                {
                    case SteelyardBrandEnum.顶尖PS1X:
                        if (serialPort != null)
                        {
                            byte[] bytes = { 5 };
                            serialPort.Send(bytes);

                            // Every case counts the same way: the check runs before the increment,
                            // and each receive handler resets the count to 0. With a limit of N,
                            // the error comes on tick N+1 without data; for example, N = 5 reports
                            // on the sixth silent tick, and the count then restarts at 1.
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                // Status and Weight are set together, so a reader does not keep
                                // seeing the last good weight after the scale goes silent.
                                Status = WeightStatusEnum.异常;
                                Weight = 0.000m;
                                LogUtil.Error($"顶尖PS1X超时5次未获取到重量，上报异常");
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        if (serialPort != null)
                        {
                            byte[] bytes = { 19 };
                            serialPort.Send(bytes);

                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.异常;
                                Weight = 0.000m;
                                LogUtil.Error($"耐克斯ADSP超过5次未获取到重量，上报异常");
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.顶尖PBX:
                    case SteelyardBrandEnum.顶尖OS2:
                        if (serialPort != null)
                        {
                            byte[] pbxCommand = { 17 };
                            serialPort.Send(pbxCommand);

                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.异常;
                                Weight = 0.000m;
                                LogUtil.Error($"顶尖PBX超过5次未获取到重量，上报异常");
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.迪宝G系列:
                        if (serialPort != null)
                        {
                            byte[] gSeriesCommand = { 36 };
                            serialPort.Send(gSeriesCommand);

                            // This model is checked against dbgMaxErrorTimes rather than
                            // ps1xMaxErrorTimes, so its silent-tick limit can differ from the
                            // other models even though it uses the same counter.
                            if (ps1xQueryTimes >= dbgMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.异常;
                                Weight = 0.000m;
                                LogUtil.Error($"迪宝G系列超过5次未获取到重量，上报异常");
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    // No command is sent on the tick for this model; it only counts. Only data
                    // arriving through the receive handler keeps the count from reaching the
                    // limit.
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                        if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                        {
                            Status = WeightStatusEnum.异常;
                            Weight = 0.000m;
                            LogUtil.Error($"顶尖PBX一秤主动发超过5次未获取到重量，上报异常");
                            ps1xQueryTimes = 0;
                        }
                        ps1xQueryTimes++;
                        break;
                    case SteelyardBrandEnum.大华ACS:
                        if (serialPort != null)
                        {
                            byte[] acsCommand = { 80 };
                            serialPort.Send(acsCommand);

                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.异常;
                                Weight = 0.000m;
                                LogUtil.Error($"大华ACS15Ab超过5次未获取到重量，上报异常");
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.大华ACS一A系列:
                    case SteelyardBrandEnum.建宇tcs一15:
                        // 建宇tcs一15 shares this branch, and its log text, with 大华ACS一A系列.
                        if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                        {
                            Status = WeightStatusEnum.异常;
                            Weight = 0.000m;
                            LogUtil.Error($"大华ACS一A系列超过5次未获取到重量，上报异常");
                            ps1xQueryTimes = 0;
                        }
                        ps1xQueryTimes++;
                        break;
                    case SteelyardBrandEnum.大华地磅:
                        if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                        {
                            Status = WeightStatusEnum.异常;
                            Weight = 0.000m;
                            LogUtil.Error($"大华地磅超过5次未获取到重量，上报异常");
                            ps1xQueryTimes = 0;
                        }
                        ps1xQueryTimes++;
                        break;
                    case SteelyardBrandEnum.大华ACS一30Ab:
                        if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                        {
                            Status = WeightStatusEnum.异常;
                            Weight = 0.000m;
                            LogUtil.Error($"大华ACS一30Ab超过5次未获取到重量，上报异常");
                            ps1xQueryTimes = 0;
                        }
                        ps1xQueryTimes++;
                        break;
                    case SteelyardBrandEnum.大华TCS一300Ab:
                        if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                        {
                            Status = WeightStatusEnum.异常;
                            Weight = 0.000m;
                            LogUtil.Error($"大华TCS一300Ab超过5次未获取到重量，上报异常");
                            ps1xQueryTimes = 0;
                        }
                        ps1xQueryTimes++;
                        break;
                    case SteelyardBrandEnum.映拓:
                        // 发送命令：55 AA 02 67 69
                        if (serialPort != null)
                        {
                            // This five-byte poll frame is written unchanged on each tick. The
                            // model's replies go to WeightUtils_DataReceived, because StartEngine
                            // maps no parser of its own to it.
                            byte[] ytCommand = { 0x55, 0xAA, 0x02, 0x67, 0x69 };
                            serialPort.Send(ytCommand);

                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.异常;
                                Weight = 0.000m;
                                LogUtil.Error($"映拓超时5次未获取到重量，上报异常");
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    default:
                        // Every model StartEngine accepts has a case above, so this branch does
                        // nothing for a started engine.
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failed send is logged here, and the next tick simply tries again.
                LogUtil.Error(ex, "轮询获取allvalue异常");
            }
            finally
            {
                var queryElapsedMs = Stopwatch.GetElapsedTime(queryTimespan).TotalMilliseconds;

                // Only ticks slower than 300 ms are logged, which makes a blocking send visible.
                if (queryElapsedMs > 300)
                    LogUtil.Error($"称重获取重量执行耗时<{queryElapsedMs}>");

                _isQuerying = false;
            }
        }

        private void WeightUtils_DataReceived(object sender, SerialPortEventArgs e)
        {
            // Any chunk, even an empty or unrecognised one, counts as the scale answering, so the
            // silent-tick count is reset before any parsing.
            ps1xQueryTimes = 0;
            try
            {
                var receivedBytesBuffer = e.ReceivedBytes;
                // An empty chunk stops here, after the count has already been reset.
                if (receivedBytesBuffer.Length == 0)
                {
                    return;
                }

                // 迪宝G系列
                if (receivedBytesBuffer.Contains((byte)126))
                {
                    // A chunk holding byte 126 is a command reply. Bytes before the first 126 are
                    // dropped, and the rest is read as one reply without joining it to earlier
                    // chunks.
                    var receivedBytes = receivedBytesBuffer.Skip(Array.FindIndex(receivedBytesBuffer, b => b == 126)).ToArray();
                    // A reply needs at least four bytes, because byte 2 selects the kind of reply
                    // and byte 3 carries the result that the Update methods read.
                    if (receivedBytes.Length <= 3)
                    {
                        return;
                    }

                    // Byte 2 routes the reply: 232 goes to the cash-drawer flag, 19 or 228 to
                    // clear-zero, and 229 to tare. Any other value is ignored, and all three flags
                    // stay as they were.
                    if (receivedBytes[2] == 232)
                    {
                        UpdateOpenCashBox(receivedBytes);
                    }
                    else if (receivedBytes[2] == 19 || receivedBytes[2] == 228)
                    {
                        this.UpdateClearZeroResult(receivedBytes);
                    }
                    else if (receivedBytes[2] == 229)
                    {
                        UpdatePeelSkinResult(receivedBytes);
                    }
                }
                else
                {
                    // 耐克斯ADSP(需要拼接称重)
                    if (receivedBytesBuffer.Length == 1 && receivedBytesBuffer[0] == 06)
                    {
                        // The else branch below still appends the lone 0x06, so afterwards the
                        // buffer holds just that byte. The next chunk that starts with 0x01 clears
                        // it again.
                        adspSerialBytes = new byte[0];
                    }

                    // A chunk that starts with 0x01 begins a new frame and throws away any partial
                    // bytes. Any other chunk is appended to what has been gathered so far.
                    if (receivedBytesBuffer.Length > 0 && receivedBytesBuffer[0] == 01)
                    {
                        adspSerialBytes = new byte[0];
                        adspSerialBytes = adspSerialBytes.Concat(receivedBytesBuffer).ToArray();
                    }
                    else
                    {
                        adspSerialBytes = adspSerialBytes.Concat(receivedBytesBuffer).ToArray();
                    }

                    // A frame is complete only at exactly 26 bytes with 0x01 first and 0x04 last.
                    // For example, chunks of 10 and 16 bytes make 26 and are parsed, while 10 and
                    // then 20 bytes make 30 and are dropped below.
                    if (adspSerialBytes.Length == 26 && adspSerialBytes[0] == 01 && adspSerialBytes[25] == 04)
                    {
                        // The parser gets a copy because the buffer is not emptied after a parse.
                        // A following chunk starting with 0x01 replaces it, and any other chunk
                        // pushes it past 26, so it is dropped.
                        var adspSerialBytesClone = (byte[])adspSerialBytes.Clone();
                        ParseAdspSerialBytes(adspSerialBytesClone);
                    }
                    else if (adspSerialBytes.Length > 26)
                    {
                        LogUtil.Info($"秤堆积长度超过26");
                        // A buffer over 26 bytes can never match the frame check, so everything is
                        // discarded and gathering restarts with the next chunk.
                        adspSerialBytes = new byte[0];
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "耐克斯ADSP接收数据处理异常");
            }
        }

        /// <summary>
        /// 解析耐克斯ADSP堆积
        /// </summary>
        /// <param name="serialBytes"></param>
        private void ParseAdspSerialBytes(byte[] serialBytes)
        {
            // 1、验证是否是一串完整的 前01后04
            if (serialBytes.Length == 26 && serialBytes[0] == 01 && serialBytes[25] == 04)
            {
                // 重量
                var wValueBytes = serialBytes.Skip(3).Take(7).ToArray();
                var wValue = TryConvertUtil.ToDecimal(Encoding.ASCII.GetString(wValueBytes.ToArray()));

                // 状态
                var stateBytes = serialBytes.Skip(13).Take(1).ToArray();

                // +, -
                var plusOrMinus = Encoding.ASCII.GetString(serialBytes.Skip(14).Take(1).ToArray());
                // 重量
                var weightRealValue = Encoding.ASCII.GetString(serialBytes.Skip(15).Take(6).ToArray());

                // 色标
                var weightColor = Encoding.ASCII.GetString(serialBytes.Skip(21).Take(2).ToArray());

                // The six ASCII characters at bytes 15 to 20 go through TryConvertUtil.ToDecimal,
                // and byte 14 gives the sign. A converted 1.50 is stored as 1.50 after '+' and as
                // -1.50 after '-'.
                var weight = TryConvertUtil.ToDecimal(weightRealValue);

                // 二进制
                var eByte = Convert.ToString(stateBytes[0], 2).PadLeft(8, '0');
                // The state byte at index 13 is written out as eight binary digits, most
                // significant first, so ermoValue1 is bit 7 and ermoValue8 is bit 0. For example,
                // 0x03 gives "00000011", which makes ermoValue7 and ermoValue8 both "1".
                var ermoValue1 = eByte.Substring(0, 1);
                var ermoValue2 = eByte.Substring(1, 1);
                var ermoValue3 = eByte.Substring(2, 1);
                var ermoValue4 = eByte.Substring(3, 1);
                var ermoValue5 = eByte.Substring(4, 1);
                var ermoValue6 = eByte.Substring(5, 1);
                var ermoValue7 = eByte.Substring(6, 1);
                var ermoValue8 = eByte.Substring(7, 1);

                // Status is chosen in this order: a '-' sign wins, then bit 1 (overload), then a
                // zero weight (waiting), and only then does bit 0 pick stable or weighing. For
                // example, a weight of 2.0 with state 0x01 gives 稳定, with 0x00 gives 称重中, and with
                // 0x03 gives 超载.
                if (plusOrMinus == "-")
                {
                    Status = WeightStatusEnum.负载;
                }
                else
                {
                    var breakFlag = true;
                    if (ermoValue7 == "1")
                    {
                        Status = WeightStatusEnum.超载;
                        breakFlag = false;
                    }

                    if (breakFlag && weight == 0)
                    {
                        Status = WeightStatusEnum.待称重;
                        breakFlag = false;
                    }

                    if (breakFlag)
                    {
                        // 瞬时：是否属于变动
                        if (ermoValue8 == "1")
                        {
                            Status = WeightStatusEnum.稳定;
                        }
                        else
                        {
                            Status = WeightStatusEnum.称重中;
                        }
                    }
                }

                // The weight is stored negated after '-', so a 负载 status comes with a value at or
                // below zero.
                if (plusOrMinus == "-")
                {
                    Weight = 0 - weight;
                }
                else
                {
                    Weight = weight;
                }
            }
            else
            {
                // WeightUtils_DataReceived checks the same frame shape before calling, so this
                // branch is not reached from there.
                Status = WeightStatusEnum.异常;
            }
        }

        /// <summary>
        /// 清零
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ClearZero()
        {
            // The wait is given in milliseconds, so the call below allows 5000 ms.
            var waitTime = 5000;
            await WaitWithTimeout(
                actionCallback: () =>
                {
                    // The send action and a stop condition reading _clearZeroResult are passed to
                    // WaitWithTimeout. The flag is set by UpdateClearZeroResult when
                    // WeightUtils_DataReceived routes a 126-tagged reply with byte 2 equal to 19
                    // or 228.
                    serialPort.Send(new byte[] { 0xAA, 0x07, 0x8E, 0xC2, 0x55 });
                },
                stopCallback: () => _clearZeroResult,
                TimeSpan.FromMilliseconds(waitTime)
            );

            if (_clearZeroResult)
                LogUtil.Info($"【清零成功】");
            else
                LogUtil.Info($"【清零失败】【{waitTime}】秒内未获取到重量");

            // This returns the flag as it stands when the wait ends, whether or not a reply
            // arrived within the time.
            return _clearZeroResult;
        }

        /// <summary>
        /// 设置清零状态
        /// </summary>
        /// <param name="receivedBytes"></param>
        private void UpdateClearZeroResult(byte[] receivedBytes)
        {
            // A clear-zero reply counts only at exactly six bytes starting with 126. For example,
            // 126, x, 19, 0, x, x sets the flag true, while the same bytes with 1 in byte 3, or a
            // seven-byte reply, set it false.
            if (receivedBytes.Length == 6 && receivedBytes[0] == 126)
            {
                if (receivedBytes[3] == 0)
                {
                    _clearZeroResult = true;
                }
                else
                {
                    _clearZeroResult = false;
                }
            }
            else
            {
                _clearZeroResult = false;
            }
        }

        /// <summary>
        /// 设置去皮状态
        /// </summary>
        /// <param name="receivedBytes"></param>
        private void UpdatePeelSkinResult(byte[] receivedBytes)
        {
            // Unlike the clear-zero and cash-drawer checks, any length above four is accepted
            // here. A five- or seven-byte reply starting with 126 with 0 in byte 3 still sets the
            // tare flag true.
            if (receivedBytes.Length > 4 && receivedBytes[0] == 126)
            {
                if (receivedBytes[3] == 0)
                {
                    _peelSkinResult = true;
                }
                else
                {
                    _peelSkinResult = false;
                }
            }
            else
            {
                _peelSkinResult = false;
            }
        }

        /// <summary>
        /// 设置开钱箱状态
        /// </summary>
        /// <param name="receivedBytes"></param>
        private void UpdateOpenCashBox(byte[] receivedBytes)
        {
            // The same six-byte rule as clear-zero applies. The flag becomes true only when byte 3
            // is 0, and any other reply routed here sets it to false.
            if (receivedBytes.Length == 6 && receivedBytes[0] == 126)
            {
                if (receivedBytes[3] == 0)
                {
                    _openCashBoxResult = true;
                }
                else
                {
                    _openCashBoxResult = false;
                }
            }
            else
            {
                _openCashBoxResult = false;
            }
        }

        #region 大华地磅
        /// <summary>
        /// 大华地磅接收事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightUtils_Receive_DaHua_DaBangOf(object sender, SerialPortEventArgs e)
        {
            // Any chunk resets the silent-tick count, even one that contains no part of a frame.
            ps1xQueryTimes = 0;
            var receivedBytesBuffer = e.ReceivedBytes;

            if (receivedBytesBuffer.Length == 0)
                return;

            // On the weighbridge, a frame is 13 bytes that start with 0x77 ('w') and end with
            // 0x0A. Bytes before a 'w' in the chunk are dropped; the gathered bytes are dropped
            // after a parse, or as soon as they grow past 13.
            var receivedBytes = receivedBytesBuffer.Skip(Array.FindIndex(receivedBytesBuffer, b => b == 0x77)).ToArray();

            // When the chunk has no 0x77, FindIndex returns -1 and Skip(-1) skips nothing. The
            // whole chunk is then appended as the continuation of a frame.
            serialBytes = serialBytes.Concat(receivedBytes).ToArray();
            // Parsing needs at least 13 bytes, with 119 first and 10 at index 12. Bytes past index
            // 12 are ignored, and the whole buffer is emptied afterwards.
            if (serialBytes.Length >= 13 && serialBytes[0] == 119 && serialBytes[12] == 10)
            {
                try
                {
                    // 重量
                    ProcessSerialBytes_DaHua_DaBangOf(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华地磅重异常");
                }
                finally
                {
                    // The buffer is emptied in finally, so a frame that throws while parsing is
                    // not parsed again on the next chunk.
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            // For example, 14 gathered bytes without a valid frame are dropped here. A bad 13-byte
            // buffer survives until the next chunk pushes it past 13.
            if (serialBytes.Length > 13)
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        /// <summary>
        /// 处理大华地磅串口
        /// </summary>
        /// <param name="serialBytes"></param>
        private void ProcessSerialBytes_DaHua_DaBangOf(byte[] serialBytes)
        {
            // The weight is six ASCII characters at bytes 2 to 7, and byte 8 holds the sign. For
            // example, "001234" with '-' at byte 8 becomes -1234, which gives 负载.
            if (serialBytes.Length >= 13 && serialBytes[0] == 0x77 && serialBytes[12] == 0x0a)
            {
                //  符号位+
                var shardYNIndex = Encoding.Default.GetString(serialBytes.Take(2).ToArray());
                //  称重
                var weight = Encoding.Default.GetString(serialBytes.Skip(2).Take(6).ToArray());
                //  符号位-
                var shardZF = Encoding.Default.GetString(serialBytes.Skip(8).Take(1).ToArray());
                // 校验码
                var shardJYCode = Encoding.Default.GetString(serialBytes.Skip(9).Take(2).ToArray());

                var wValue = TryConvertUtil.ToDecimal(weight);

                if (shardZF == "-")
                {
                    wValue = 0 - wValue;
                }

                // Zero gives 待称重, a negative value 负载 and any positive value 稳定. The ACS, ACS-A,
                // ACS15, ACS-30Ab and 迪宝G parsers use the same mapping, and no stability flag is
                // read from their frames.
                if (wValue == 0)
                {
                    this.Status = WeightStatusEnum.待称重;
                }
                else if (wValue < 0)
                {
                    this.Status = WeightStatusEnum.负载;
                }
                else
                {
                    this.Status = WeightStatusEnum.稳定;
                }

                this.Weight = Decimal.Round(wValue, 3);
            }
        }
        #endregion

        #region 大华ACS(寄色)
        /// <summary>
        /// 大华ACS称重事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightUtils_Receive_DaHuaACS(object sender, SerialPortEventArgs e)
        {
            // Any chunk resets the silent-tick count before it is buffered.
            ps1xQueryTimes = 0;
            var receivedBytesBuffer = e.ReceivedBytes;

            if (receivedBytesBuffer.Length == 0)
                return;

            // A chunk that holds 0x02 clears the buffer and is kept from its 0x02 onward, so the
            // tail of an earlier frame in front of it is dropped.
            if (receivedBytesBuffer.Contains((byte)0x02))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
                var receivedBytes = receivedBytesBuffer.Skip(Array.FindIndex(receivedBytesBuffer, b => b == 0x02)).ToArray();
                serialBytes = serialBytes.Concat(receivedBytes).ToArray();
            }
            else
            {
                // A chunk without 0x02 is appended as the continuation of the frame already
                // started.
                serialBytes = serialBytes.Concat(receivedBytesBuffer).ToArray();
            }

            // A frame is read once it has at least 11 bytes, starts with 2 and has 32, 0x4b and
            // 0x47 at indexes 8 to 10. Bytes after index 10 are allowed and ignored.
            if (serialBytes.Length >= 11 && serialBytes[0] == 2 && serialBytes[8] == 32 && serialBytes[9] == 0x4b && serialBytes[10] == 0x47)
            {
                try
                {
                    // 重量
                    ProcessSerialBytes_DaHuaACS(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            // Once 34 or more bytes have gathered without a valid frame, they are all dropped, and
            // collection restarts at the next chunk holding 0x02.
            if (serialBytes.Length > 33)
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        /// <summary>
        /// 处理大华ACS串口
        /// </summary>
        /// <param name="serialBytes"></param>
        private void ProcessSerialBytes_DaHuaACS(byte[] serialBytes)
        {
            if (serialBytes.Length >= 11 && serialBytes[0] == 2 && serialBytes[8] == 32 && serialBytes[9] == 0x4b && serialBytes[10] == 0x47)
            {
                // 重量
                var weight = Encoding.Default.GetString(serialBytes.Skip(3).Take(5).ToArray());
                // The five ASCII characters at bytes 3 to 7 are converted. For example, "01.25"
                // becomes 1.25.
                var wValue = TryConvertUtil.ToDecimal(weight);

                if (wValue == 0)
                {
                    this.Status = WeightStatusEnum.待称重;
                }
                else if (wValue < 0)
                {
                    this.Status = WeightStatusEnum.负载;
                }
                else
                {
                    this.Status = WeightStatusEnum.稳定;
                }

                // Decimal.Round with three places rounds halves to even, so 1.2345 is stored as
                // 1.234 and 1.2355 as 1.236.
                this.Weight = Decimal.Round(wValue, 3);
            }
        }
        #endregion

        #region 大华ACS-A系列/15型
        /// <summary>
        /// 大华ACS-A系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightUtils_Receive_DaHuaACSAOf(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;
            var receivedBytesBuffer = e.ReceivedBytes;

            if (receivedBytesBuffer.Length == 0)
                return;

            // A chunk holding 0x0A clears the buffer and is kept from its first 0x0A onward.
            // Frames here start with 10 and 13 at bytes 0 and 1.
            if (receivedBytesBuffer.Contains((byte)0x0a))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
                var receivedBytes = receivedBytesBuffer.Skip(Array.FindIndex(receivedBytesBuffer, b => b == 0x0a)).ToArray();
                serialBytes = serialBytes.Concat(receivedBytes).ToArray();
            }
            else
            {
                serialBytes = serialBytes.Concat(receivedBytesBuffer).ToArray();
            }

            // A frame needs at least 22 bytes. Only bytes 2 to 6 are read, and the rest is
            // ignored.
            if (serialBytes.Length >= 22 && serialBytes[0] == 10 && serialBytes[1] == 13)
            {
                try
                {
                    // 重量
                    ProcessSerialBytes_DaHuaACSAOf(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS-A系列称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            // Once 45 or more bytes, more than two frame lengths, have gathered without a match,
            // they are dropped.
            if (serialBytes.Length > 44)
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        /// <summary>
        /// 处理大华ACS-A系列
        /// </summary>
        /// <param name="serialBytes"></param>
        private void ProcessSerialBytes_DaHuaACSAOf(byte[] serialBytes)
        {
            if (serialBytes.Length >= 22 && serialBytes[0] == 10 && serialBytes[1] == 13)
            {
                // 重量
                var weight = Encoding.Default.GetString(serialBytes.Skip(2).Take(5).ToArray());
                // For example, bytes 2 to 6 reading "12.34" become 12.34.
                var wValue = TryConvertUtil.ToDecimal(weight);

                if (wValue == 0)
                {
                    this.Status = WeightStatusEnum.待称重;
                }
                else if (wValue < 0)
                {
                    this.Status = WeightStatusEnum.负载;
                }
                else
                {
                    this.Status = WeightStatusEnum.稳定;
                }

                this.Weight = Decimal.Round(wValue, 3);
            }
        }
        #endregion

        #region 迪宝G系列
        /// <summary>
        /// 迪宝G系列称重事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightUtils_Receive_DiBaoG(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;
            var receivedBytesBuffer = e.ReceivedBytes;

            // Chunks shorter than 8 bytes are ignored completely, and nothing is buffered. Each
            // chunk of 8 or more bytes is converted in full as one string.
            if (receivedBytesBuffer.Length < 8)
                return;

            try
            {
                // 重量
                var wValue = TryConvertUtil.ToDecimal(Encoding.Default.GetString(receivedBytesBuffer));

                if (wValue == 0)
                {
                    this.Status = WeightStatusEnum.待称重;
                }
                else if (wValue < 0)
                {
                    this.Status = WeightStatusEnum.负载;
                }
                else
                {
                    this.Status = WeightStatusEnum.稳定;
                }

                // The value is stored rounded to three places, with the same status mapping as the
                // other parsers.
                this.Weight = Decimal.Round(wValue, 3);
            }
            catch (Exception ex)
            {
                // A failed conversion is logged, and Weight and Status keep their previous values.
                LogUtil.Error(ex, "迪宝G系列称重异常");
            }
        }
        #endregion

        #region 大华ACS15型
        /// <summary>
        /// 大华ACS15型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightUtils_Receive_DaHuaACS15Of(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;
            var receivedBytesBuffer = e.ReceivedBytes;

            if (receivedBytesBuffer.Length == 0)
                return;

            // The buffering is the same as for ACS-A: a chunk holding 0x0A restarts the frame from
            // that byte, and anything else is appended.
            if (receivedBytesBuffer.Contains((byte)0x0a))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
                var receivedBytes = receivedBytesBuffer.Skip(Array.FindIndex(receivedBytesBuffer, b => b == 0x0a)).ToArray();
                serialBytes = serialBytes.Concat(receivedBytes).ToArray();
            }
            else
            {
                serialBytes = serialBytes.Concat(receivedBytesBuffer).ToArray();
            }

            // At 22 or more bytes starting with 10 and 13, the frame is parsed and the buffer is
            // emptied. Bytes beyond 44 are discarded below.
            if (serialBytes.Length >= 22 && serialBytes[0] == 10 && serialBytes[1] == 13)
            {
                try
                {
                    // 重量
                    ProcessSerialBytes_DaHuaACS15Of(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS-A系列称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            if (serialBytes.Length > 44)
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        /// <summary>
        /// 处理大华ACS15型串口
        /// </summary>
        /// <param name="serialBytes"></param>
        private void ProcessSerialBytes_DaHuaACS15Of(byte[] serialBytes)
        {
            if (serialBytes.Length >= 22 && serialBytes[0] == 10 && serialBytes[1] == 13)
            {
                // 整数部分（首位为空格时只取一位）
                var weightLeft = "0";
                // When byte 2 is a space, only byte 3 is the whole-number part; otherwise bytes 2
                // and 3 are. For example, " 1250" at bytes 2 to 6 gives "1" and "250", which is
                // 1.250, while "12345" gives "12" and "345", which is 12.345.
                if (serialBytes[2] == 32)
                {
                    weightLeft = Encoding.Default.GetString(serialBytes.Skip(3).Take(1).ToArray()).Trim();
                }
                else
                {
                    weightLeft = Encoding.Default.GetString(serialBytes.Skip(2).Take(2).ToArray()).Trim();
                }
                // 小数部分
                var weightRight = Encoding.Default.GetString(serialBytes.Skip(4).Take(3).ToArray()).Trim();
                // An all-space fraction becomes "0", so "12" followed by three spaces reads as
                // 12.0.
                if (string.IsNullOrEmpty(weightRight))
                    weightRight = "0";
                var weightStr = $"{weightLeft}.{weightRight}";

                var weightVal = TryConvertUtil.ToDecimal(weightStr);

                if (weightVal == 0)
                {
                    this.Status = WeightStatusEnum.待称重;
                }
                else if (weightVal < 0)
                {
                    this.Status = WeightStatusEnum.负载;
                }
                else
                {
                    this.Status = WeightStatusEnum.稳定;
                }

                this.Weight = Decimal.Round(weightVal, 3);
            }
        }
        #endregion

        #region 大华ACS-30Ab系列
        /// <summary>
        /// Frames for this model are recognised by their end, not their start. Chunks are appended
        /// without resyncing, and a frame is read only when bytes 20 and 21 of the buffer are 10
        /// and 13.
        /// </summary>
        private void WeightUtils_Receive_DaHuaACS30AbOf(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;
            var receivedBytesBuffer = e.ReceivedBytes;

            if (receivedBytesBuffer.Length == 0)
                return;

            serialBytes = serialBytes.Concat(receivedBytesBuffer).ToArray();
            // Because there is no start marker, the buffer must begin exactly at a frame's first
            // byte for this check to line up.
            if (serialBytes.Length >= 22 && serialBytes[20] == 10 && serialBytes[21] == 13)
            {
                try
                {
                    // 重量
                    ProcessSerialBytes_DaHuaACS30AbOf(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS-30Ab系列称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            // Any 0x0D in the buffer, including one at a position that did not match, empties it.
            // The next chunk then counts again from index 0.
            if (serialBytes.Contains((byte)0x0d))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        /// <summary>
        /// 处理大华ACS-30Ab系列串口
        /// </summary>
        /// <param name="serialBytes"></param>
        private void ProcessSerialBytes_DaHuaACS30AbOf(byte[] serialBytes)
        {
            if (serialBytes.Length >= 22 && serialBytes[20] == 10 && serialBytes[21] == 13)
            {
                // 重量
                var weightLeft = Encoding.Default.GetString(serialBytes.Take(2).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightLeft))
                    weightLeft = "0";
                var weightRight = Encoding.Default.GetString(serialBytes.Skip(2).Take(3).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightRight))
                    weightRight = "0";
                var weightStr = $"{weightLeft}.{weightRight}";

                var weightVal = TryConvertUtil.ToDecimal(weightStr);

                if (weightVal == 0)
                {
                    this.Status = WeightStatusEnum.待称重;
                }
                else if (weightVal < 0)
                {
                    this.Status = WeightStatusEnum.负载;
                }
                else
                {
                    this.Status = WeightStatusEnum.稳定;
                }

                this.Weight = Decimal.Round(weightVal, 3);
            }
        }
        #endregion

        #region 大华TCS-300Ab系列
        /// <summary>
        /// 大华TCS-300Ab系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightUtils_Receive_DaHuaTCS300AbOf(object sender, SerialPortEventArgs e)
        {
            // The buffering is the same as for ACS-30Ab: chunks are appended, a frame is read when
            // bytes 20 and 21 are 10 and 13, and any 0x0D empties the buffer.
            ps1xQueryTimes = 0;
            var receivedBytesBuffer = e.ReceivedBytes;

            if (receivedBytesBuffer.Length == 0)
                return;

            serialBytes = serialBytes.Concat(receivedBytesBuffer).ToArray();
            // As with ACS-30Ab, the frame check assumes the buffer starts at a frame's first byte.
            if (serialBytes.Length >= 22 && serialBytes[20] == 10 && serialBytes[21] == 13)
            {
                try
                {
                    // 重量
                    ProcessSerialBytes_DaHuaTCS300AbOf(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华TCS-300Ab系列称重异常");
                }
                finally
                {
                    // The buffer is emptied whether or not parsing threw, so the next chunk starts
                    // a fresh frame.
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            if (serialBytes.Contains((byte)0x0d))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }
        #endregion
    }
}
