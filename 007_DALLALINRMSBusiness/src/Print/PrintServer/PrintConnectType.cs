using System.ComponentModel;

namespace print_server
{
    /// <summary>
    /// 打印服务中打印机的连接方式（与 BiPrinterInfo.ConnectType、PrinterConnectType 的取值相同）
    /// </summary>
    public enum PrintConnectType
    {
        /// <summary>
        /// 网口
        /// </summary>
        [Description("网口")]
        LAN = 1,

        /// <summary>
        /// USB
        /// </summary>
        [Description("USB")]
        USB = 2,

        /// <summary>
        /// 驱动
        /// </summary>
        [Description("驱动")]
        Driver = 3,
    }
}
