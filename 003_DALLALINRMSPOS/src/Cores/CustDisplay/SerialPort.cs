using System.IO.Ports;

namespace DALLALIN.RMS.POS.Cores.CustDisplay
{
    /// <summary>
    /// 客显用串口：按端口、波特率创建并打开（8 数据位、无校验、1 停止位）
    /// </summary>
    public class SerialPort : System.IO.Ports.SerialPort
    {
        private SerialPort(string portName, int baudRate)
            : base(portName, baudRate, Parity.None, 8, StopBits.One)
        {
        }

        /// <summary>
        /// 创建并打开串口
        /// </summary>
        /// <param name="portName">端口，如 COM1</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="dtrEnable">是否置 DTR/RTS（部分客显靠串口线供电时需要）</param>
        /// <returns>已打开的串口；打开失败时抛出异常（调用方在 finally 中关闭）</returns>
        public static SerialPort CreateSerialPort(string portName, int baudRate, bool dtrEnable)
        {
            var port = new SerialPort(portName, baudRate)
            {
                DtrEnable = dtrEnable,
                RtsEnable = dtrEnable,
                WriteTimeout = 3000
            };
            port.Open();
            return port;
        }
    }
}
