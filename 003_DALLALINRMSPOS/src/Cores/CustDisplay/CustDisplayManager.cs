/*
 * Drives a serial customer display that shows one amount and lights one indicator. Callers go
 * through ShowCustDisplay or ShowForCustomerOfChangeAmount. These read the current port and baud
 * rate and add a request to a shared queue. A single timer, created by Start, empties that queue
 * on a thread-pool thread and sends each item with SendMsgToDst, so nothing queued is sent until
 * Start has run. Test sends one item directly instead. Each send opens the port, writes a clear
 * character, the light command and the framed amount, then closes the port; the command bytes come
 * from the GuestShowParameter profile, which is built once from an embedded JSON string.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.Cores.CustDisplay
{
    /// <summary>
    /// All state is static, so the process has one queue and one timer. ShowCustDisplay can be
    /// called from any thread because the queue is concurrent.
    /// </summary>
    public class CustDisplayManager
    {
        // 类第一次使用时加载客显参数
        private static GuestShowParameter parameter = GuestShowParameter.Get();
        /// <summary>
        /// Null means not started or stopped. Start does nothing while it is set, and the callback
        /// checks it before it pauses or re-arms the timer.
        /// </summary>
        private static System.Threading.Timer _timer = null;
        /// <summary>
        /// Milliseconds between queue drains after the first tick.
        /// </summary>
        private static int _timerInterval = 150;
        /// <summary>
        /// Pending requests in arrival order. Items stay here while the display is disabled and are
        /// sent on a later tick once it is enabled again.
        /// </summary>
        private static ConcurrentQueue<CustDisplayQueueData> _queueData = new ConcurrentQueue<CustDisplayQueueData>();
       
        public static void Start()
        {
            // A second Start while running is ignored, so one timer drains the queue.
            if (_timer != null)
            {
                return;
            }

            // The timer is created with no due time, and the Change(0, Infinite) below fires the
            // first tick at once. Each tick pauses the timer first and re-arms it in finally, so
            // ticks never overlap even when sending takes longer than the interval.
            _timer = new System.Threading.Timer(async (o) =>
            {
                try
                {
                    if (_timer == null)
                    {
                        return;
                    }

                    _timer.Change(Timeout.Infinite, Timeout.Infinite);

                    // The enabled check runs on every tick against the current local config. When
                    // the display is disabled, the tick returns here and finally still re-arms the
                    // timer.
                    var localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                    if (!IsEnableForCustDisplay(localConfig))
                    {
                        return;
                    }

                    // Empties everything queued so far in one tick. A failed send only fills err,
                    // which is not read, and the loop moves on to the next item.
                    while (_queueData.TryDequeue(out var data))
                    {
                        SendMsgToDst(data, out var err);
                    }
                }
                catch (Exception e)
                {
                    // An exception here, such as one from reading the config, leaves the remaining
                    // items queued for the next tick.
                    LogUtil.Error("客显异常", e);
                }
                finally
                {
                    // Restores the periodic schedule, so the next tick comes 150 ms later, unless
                    // Stop has cleared the timer meanwhile.
                    if (_timer != null)
                    {
                        _timer.Change(_timerInterval, _timerInterval);
                    }
                }
            }, new AutoResetEvent(false), Timeout.Infinite, _timerInterval);

            _timer.Change(0, Timeout.Infinite);
        }

        public static void Stop()
        {
            try
            {
                // Clearing the field lets a later Start create a new timer. The queue is not
                // emptied, so pending items survive a restart.
                _timer.Dispose();
                _timer = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 启用客显
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private static bool IsEnableForCustDisplay(PosLocalConfigVModel config)
        {
            // The enable flag, a non-zero baud rate and a non-blank port are all required; if any
            // one is missing, nothing is queued or sent.
            if (!config.CustDisplayEnable)
            {
                return false;
            }

            if (config.CustDisplayBautRate == 0)
            {
                return false;
            }

            if (config.CustDisplayPort.IsNullOrWhiteSpace())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 客显展示：单线程处理任务
        /// </summary>
        /// <param name="displayType"></param>
        /// <param name="data"></param>
        public static void ShowCustDisplay(CustDisplayLight displayType, decimal data)
        {
            try
            {
                // The port and baud rate are copied into the queued item here, so a config change
                // after this point does not affect items already queued.
                var config = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                
                if (! IsEnableForCustDisplay(config))
                {
                    return;
                }

                _queueData.Enqueue(new CustDisplayQueueData
                {
                    DisplayType = displayType,
                    BautRate = config.CustDisplayBautRate,
                    Port = config.CustDisplayPort,
                    Data = data,
                });
            }
            catch (Exception e)
            {
                LogUtil.Error("显示客显错误", e);
            }
        }

        /// <summary>
        /// 结算完成客显相关处理
        /// </summary>
        /// <param name="changeAmount"></param>
        public static void ShowForCustomerOfChangeAmount(decimal changeAmount)
        {
            ShowCustDisplay(CustDisplayLight.Chge, changeAmount);
        }

       
        /// <summary>
        /// Sends synchronously on the caller's thread, skipping both the queue and the enabled
        /// check. errMsg holds the exception message when the send fails.
        /// </summary>
        public static bool Test(CustDisplayQueueData data, out string errMsg)
        {
            errMsg = string.Empty;
            // Sign is empty when the port is blank or the baud rate is not in the listed set (for
            // example 1200), so the call fails before any port is opened.
            if (data.Sign.IsNullOrWhiteSpace())
            {
                errMsg = "客显端口或波特率不正确";
                return false;
            }

            return SendMsgToDst(data, out errMsg);
        }

        private static bool SendMsgToDst(CustDisplayQueueData data, out string errMsg)
        {
            errMsg = string.Empty;
            // The amount is turned into text with ToFixedStr(2) before the send.
            return SendMsgToDst(data.Port, data.BautRate, data.DisplayType, data.Data.ToFixedStr(2), out errMsg);
        }

        /// <summary>
        /// Opens a connection for each message and closes it in finally. The result is true when
        /// every write succeeds; any exception, including one from a malformed command string, is
        /// logged, copied into errMsg and gives false.
        /// </summary>
        private static bool SendMsgToDst(string port, int bautRate, CustDisplayLight displayType, string dataStr, out string errMsg)
        {
            var ok = true;
            SerialPort com = null;
            errMsg = string.Empty;
            try
            {
                //8、先发送初始化命令，一般是清屏命令。
                com = SerialPort.CreateSerialPort(port, bautRate, false);
                com.Write('\f'.ToString());

                string customerDisplayLightData = string.Empty;
                // Picks the light command from the shared profile. A display type with no case
                // leaves it empty, and it converts to an empty string before Write.
                switch (displayType)
                {
                    //熄灭
                    case CustDisplayLight.None:
                        customerDisplayLightData = parameter.OffLightCmd;
                        break;

                    //单价
                    case CustDisplayLight.Price:
                        customerDisplayLightData = parameter.PriceLightCmd;
                        break;

                    //总计
                    case CustDisplayLight.Total:
                        customerDisplayLightData = parameter.TotalLightCmd;
                        break;

                    //已收款
                    case CustDisplayLight.Summoney:
                        customerDisplayLightData = parameter.PaidLightCmd;
                        break;

                    //收款找零
                    case CustDisplayLight.Chge:
                        customerDisplayLightData = parameter.ChangeLightCmd;
                        break;

                    default:
                        break;
                }

                //激活对应灯
                com.Write(ConvertUseDecmalToAsc(customerDisplayLightData));

                // 第一行显示命令以 ",d," 分隔前导/后缀，中间填入数据
                if (!string.IsNullOrEmpty(dataStr) && !string.IsNullOrEmpty(parameter.R1DisplayCmd))
                {
                    // With the default profile, "27,81,65,d,13" splits into "27,81,65" and "13":
                    // the bytes written before and after the amount text.
                    var cmdParts = parameter.R1DisplayCmd.Split(",d,", StringSplitOptions.RemoveEmptyEntries);
                    // The amount is written only when the split gives exactly two non-empty parts.
                    // Otherwise only the clear and light commands go out, and the call still
                    // returns true.
                    if (cmdParts.Count() == 2)
                    {
                        // For dataStr "12.50", the written text is the converted prefix, then
                        // 12.50, then the converted suffix.
                        string showContent = ConvertUseDecmalToAsc(cmdParts[0]) + dataStr + ConvertUseDecmalToAsc(cmdParts[1]);
                        com.Write(showContent);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ok = false;
                errMsg = e.Message;
                LogUtil.Error(e, "客显显示异常");
            }
            finally
            {
                try
                {
                    // com is still null when opening fails, so there is nothing to close. A
                    // failure while closing is logged and does not change the result.
                    if (com != null)
                    {
                        com.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "关闭客显设备连接异常");
                }
            }

            return ok;
        }

        /// <summary>
        /// Turns a comma-separated list of decimal byte values into a string; for example,
        /// "27,115,49" becomes the bytes 27, 115 and 49, decoded as UTF-8.
        /// </summary>
        private static string ConvertUseDecmalToAsc(string decmalStr)
        {
            if (string.IsNullOrEmpty(decmalStr))
            {
                return string.Empty;
            }

            var res = decmalStr.Split(',', StringSplitOptions.None);

            var bytes = new List<byte>();
            foreach (var t in res)
            {
                // Blank tokens, as in "27,,115" or after a trailing comma, are skipped rather than
                // failing.
                if (t == null || string.IsNullOrEmpty(t.Trim()))
                {
                    continue;
                }

                // Convert.ToByte throws for a non-numeric token or a value above 255, and the
                // catch in SendMsgToDst turns that into a failed send.
                bytes.Add(Convert.ToByte(t.Trim()));
            }

            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }

    /// <summary>
    /// One display request: the light to turn on, the amount, and the port and baud rate copied
    /// when it was queued.
    /// </summary>
    public class CustDisplayQueueData
    {
        public CustDisplayLight DisplayType { get; set; }
        public decimal Data { get; set; }
        
        public string Port { get; set; }
        
        public int BautRate { get; set; }

        /// <summary>
        /// The baud rates Sign accepts; any other value, including 0, makes Sign empty.
        /// </summary>
        private static readonly List<int> _bautRates = new List<int>
        {
            2400,
            4800,
            9600,
            19200,
            38400,
            57600,
            115200,
        };

        /// <summary>
        /// Port and baud rate joined by a colon, for example "COM3:9600", or empty when either
        /// check fails. Test looks only at whether it is empty.
        /// </summary>
        public string Sign
        {
            get
            {
                if (Port.IsNullOrWhiteSpace())
                {
                    return string.Empty;
                }

                if (!_bautRates.Contains(BautRate))
                {
                    return string.Empty;
                }

                return $"{Port}:{BautRate}";
            }
        }
    }

    /// <summary>
    /// OptIn limits Json.NET to the [JsonProperty] members. The PascalCase keys in content still
    /// bind to the camelCase names because Json.NET falls back to case-insensitive matching when
    /// deserializing.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Serializable]
    public class GuestShowParameter
    {
        /// <summary>
        /// Default profile for a one-row display. SendMsgToDst reads R1DisplayCmd and the five
        /// light commands from it.
        /// </summary>
        private const string content = "{\r\n  \"Name\": \"通用客显\",\r\n  \"Baud\": 2400,\r\n  \"CheckNum\": 0,\r\n  \"DataNum\": 8,\r\n  \"StopNum\": 1,\r\n  \"DisplayType\": \"数字客显\",\r\n  \"ColumnNum\": 12,\r\n  \"RowNum\": 1,\r\n  \"InitCmd\": \"\",\r\n  \"R1ReadyCmd\": \"\",\r\n  \"R1DisplayCmd\": \"27,81,65,d,13\",\r\n  \"R1EndCmd\": \"\",\r\n  \"R2ReadyCmd\": \"\",\r\n  \"R2DisplayCmd\": \"\",\r\n  \"R2EndCmd\": \"\",\r\n  \"OneRowExistLight\": true,\r\n  \"OffLightCmd\": \"27,115,48\",\r\n  \"PriceLightCmd\": \"27,115,49\",\r\n  \"TotalLightCmd\": \"27,115,50\",\r\n  \"PaidLightCmd\": \"27,115,51\",\r\n  \"ChangeLightCmd\": \"27,115,52\"\r\n}";

        /// <summary>
        /// Runs once, before the type is first used. parameter is set only here, so Get returns the
        /// same instance every time.
        /// </summary>
        static GuestShowParameter()
        {
            // Property initializers such as Baud = 2400 run first, and the values in content then
            // overwrite them.
            parameter = JsonConvert.DeserializeObject<GuestShowParameter>(content);
        }

        private static GuestShowParameter parameter;

        /// <summary>获取参数</summary>
        public static GuestShowParameter Get()
        {
            // The instance is shared and mutable, so a change to its properties is seen by every
            // holder, including the reference cached by CustDisplayManager.
            return parameter;
        }

        /// <summary>客显名称</summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        //串口波特率
        [JsonProperty(PropertyName = "baud")]
        public int Baud
        {
            get;
            set;
        } = 2400;

        //串口校验类型
        private SerialPortCheckType _checkNum;

        //串口校验类型
        [JsonProperty(PropertyName = "checkNum")]
        public SerialPortCheckType CheckNum
        {
            get
            {
                return _checkNum;
            }
            set
            {
                _checkNum = value;
            }
        }

        //数据位数量
        [JsonProperty(PropertyName = "dataNum")]
        public int DataNum
        {
            get;
            set;
        } = 8;

        //停止位数量
        [JsonProperty(PropertyName = "stopNum")]
        public int StopNum
        {
            get;
            set;
        } = 1;




        //显示类型
        [JsonProperty(PropertyName = "displayType")]
        public string DisplayType
        {
            get;
            set;
        } = "数字客显";

        //每行字符数
        [JsonProperty(PropertyName = "columnNum")]
        public int ColumnNum
        {
            get;
            set;
        } = 12;

        //显示行数
        [JsonProperty(PropertyName = "rowNum")]
        public int RowNum
        {
            get;
            set;
        } = 1;

        //初始化命令
        [JsonProperty(PropertyName = "initCmd")]
        public string InitCmd
        {
            get;
            set;
        } = string.Empty;

        /// <summary>第一行--准备命令</summary>
        [JsonProperty(PropertyName = "r1ReadyCmd")]
        public string R1ReadyCmd { get; set; }

        /// <summary>第一行--显示命令</summary>
        [JsonProperty(PropertyName = "r1DisplayCmd")]
        public string R1DisplayCmd { get; set; }

        /// <summary>第一行--结束命令</summary>
        [JsonProperty(PropertyName = "r1EndCmd")]
        public string R1EndCmd { get; set; }

        /// <summary>第二行--准备命令</summary>
        [JsonProperty(PropertyName = "r2ReadyCmd")]
        public string R2ReadyCmd { get; set; }

        /// <summary>第二行--显示命令</summary>
        [JsonProperty(PropertyName = "r2DisplayCmd")]
        public string R2DisplayCmd { get; set; }

        /// <summary>第二行--结束命令</summary>
        [JsonProperty(PropertyName = "r2EndCmd")]
        public string R2EndCmd { get; set; }

        //是否有灯
        private bool _oneRowExistLight;

        //是否有灯
        [JsonProperty(PropertyName = "oneRowExistLight")]
        public bool OneRowExistLight
        {
            get
            {
                return _oneRowExistLight;
            }

            set
            {
                _oneRowExistLight = value;
            }
        }

        /// <summary>熄灭</summary>
        [JsonProperty(PropertyName = "offLightCmd")]
        public string OffLightCmd { get; set; }

        /// <summary>单价</summary>
        [JsonProperty(PropertyName = "priceLightCmd")]
        public string PriceLightCmd { get; set; }

        /// <summary>总计</summary>
        [JsonProperty(PropertyName = "totalLightCmd")]
        public string TotalLightCmd { get; set; }

        /// <summary>已收款</summary>
        [JsonProperty(PropertyName = "paidLightCmd")]
        public string PaidLightCmd { get; set; }

        /// <summary>收款找零</summary>
        [JsonProperty(PropertyName = "changeLightCmd")]
        public string ChangeLightCmd { get; set; }
    }
}
