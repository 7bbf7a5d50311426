using System.IO.Ports;
using System.Net.NetworkInformation;

namespace HF_ReaderLib
{
    /// <summary>
    /// 硬件信息
    /// </summary>
    public class HardwareInfo
    {
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ManufactureDate { get; set; }
        /// <summary>
        /// 通道数量
        /// </summary>
        public int ChannelNo { get; set; }
        /// <summary>
        /// 功率
        /// </summary>
        public string Power { set; get; }
        /// <summary>
        /// 硬件版本
        /// </summary>
        public string HardwareVersion { set; get; }
        /// <summary>
        /// 固件版本
        /// </summary>
        public string FirmwareVersion { set; get; }
        /// <summary>
        /// 产品序列号
        /// </summary>
        public string SerialNumber { set; get; }
        /// <summary>
        /// 其他
        /// </summary>
        public string Other { set; get; }
        /// <summary>
        /// Declared without override, so it hides object.ToString only when called through a
        /// HardwareInfo reference; a call through object or string formatting uses the base method.
        /// Fields are joined with CRLF in fixed order, and null strings appear as empty lines.
        /// </summary>
        public string ToString()
        {
            return ManufactureDate + "\r\n" + ChannelNo + "\r\n" + Power + "\r\n" + HardwareVersion + "\r\n" + FirmwareVersion + "\r\n" + SerialNumber + "\r\n" + Other;
        }
    }
}
