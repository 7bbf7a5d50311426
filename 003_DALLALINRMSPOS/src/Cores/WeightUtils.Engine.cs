using System.Diagnostics;
using System.Text;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 称重工具类：命令等待、开钱箱、大华TCS-300Ab 数据解析
    /// </summary>
    public partial class WeightUtils
    {
        #region 状态、重量与单例字段（WeightUtils.ScaleProtocols.cs 中的同名成员；该片段调用的测试方法与配置类不存在，留在编译之外）

        /// <summary>
        /// PS-1X系列 查询失败重试次数
        /// </summary>
        private readonly int ps1xMaxErrorTimes = 5;

        /// <summary>
        /// DBG系列 查询失败重试次数
        /// </summary>
        private readonly int dbgMaxErrorTimes = 20;

        byte[] adspSerialBytes = new byte[0];

        byte[] serialBytes = new byte[0];

        /// <summary>
        /// Every assignment broadcasts an event, even when the value did not change. Parsers set
        /// Status before Weight, so listeners receive the status first.
        /// </summary>
        public WeightStatusEnum Status
        {
            get => _status;
            set
            {
                _status = value;
                Common.EventsManager.MsgEvent.Send("WEIGHT_STATUS_CHANGE", _status);
            }
        }

        /// <summary>
        /// Reports 未启用 until the first frame is parsed.
        /// </summary>
        WeightStatusEnum _status = WeightStatusEnum.未启用;

        /// <summary>
        /// Every assignment broadcasts an event, even when the value did not change.
        /// </summary>
        public decimal Weight
        {
            get => _weight;
            set
            {
                _weight = value;
                Common.EventsManager.MsgEvent.Send("WEIGHT_CHANGED", _weight);
            }
        }

        decimal _weight = 0.000M;

        private static object _lock = new object();
        private static bool _isQuerying = false;

        private static WeightUtils _instance = null;
        static System.Threading.CancellationTokenSource cancellationToken = null;

        #endregion

        /// <summary>
        /// 发送一次命令后轮询结果，直到 stopCallback 为 true 或超时
        /// </summary>
        /// <param name="actionCallback">发送命令</param>
        /// <param name="stopCallback">结果是否已返回（由串口接收线程设置）</param>
        /// <param name="timeout">最长等待时间</param>
        /// <returns>超时前是否已返回结果</returns>
        private static async Task<bool> WaitWithTimeout(Action actionCallback, Func<bool> stopCallback, TimeSpan timeout)
        {
            actionCallback();
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed < timeout)
            {
                if (stopCallback())
                {
                    return true;
                }
                await Task.Delay(50);
            }
            return stopCallback();
        }

        /// <summary>
        /// 开钱箱（耐克斯ADSP：秤上的钱箱口）。
        /// 命令帧与去皮（PeelSkinNKSADSP）同格式：0x7E 0x00 命令 校验 0x7F，校验为前三字节异或；
        /// 开钱箱命令为应答中的开钱箱命令码 0xE8（232，见 WeightUtils_DataReceived）
        /// </summary>
        /// <returns>是否开钱箱成功</returns>
        public async Task<bool> OpenCashBox()
        {
            var waitTime = 5000;
            _openCashBoxResult = false;
            byte cmd = 0xE8;
            await WaitWithTimeout(
                actionCallback: () =>
                {
                    serialPort.Send(new byte[] { 0x7E, 0x00, cmd, (byte)(0x7E ^ 0x00 ^ cmd), 0x7F });
                },
                stopCallback: () => _openCashBoxResult,
                TimeSpan.FromMilliseconds(waitTime)
            );

            if (_openCashBoxResult)
                LogUtil.Info($"【开钱箱成功】");
            else
                LogUtil.Info($"【开钱箱失败】【{waitTime}】毫秒内未获取到应答");

            return _openCashBoxResult;
        }

        /// <summary>
        /// 大华TCS-300Ab系列：解析一帧重量（22 字节，以 0x0A 0x0D 结尾，与 ACS-30Ab 同帧格式）
        /// </summary>
        /// <param name="serialBytes"></param>
        private void ProcessSerialBytes_DaHuaTCS300AbOf(byte[] serialBytes)
        {
            if (serialBytes.Length >= 22 && serialBytes[20] == 10 && serialBytes[21] == 13)
            {
                // 重量：前 2 字节为整数部分，后 3 字节为小数部分
                var weightLeft = Encoding.Default.GetString(serialBytes.Take(2).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightLeft))
                    weightLeft = "0";
                var weightRight = Encoding.Default.GetString(serialBytes.Skip(2).Take(3).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightRight))
                    weightRight = "0";

                var weightVal = TryConvertUtil.ToDecimal($"{weightLeft}.{weightRight}");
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
    }
}
