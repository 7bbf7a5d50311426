using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

/// <summary>
/// 打印机连接方式
/// </summary>
public enum PrinterConnectType
{

    /// <summary>
    /// 网口
    /// </summary>
    [Description("网口")]
    Net = 1,

    /// <summary>
    /// USB
    /// </summary>
    [Description("USB")]
    Usb = 2,

    /// <summary>
    /// 驱动
    /// </summary>
    [Description("驱动")]
    Driver = 3,

    /// <summary>
    /// 同 Net
    /// </summary>
    [Description("网口")]
    LAN = Net,

    /// <summary>
    /// 同 Net
    /// </summary>
    [Description("网口")]
    网口 = Net,

    /// <summary>
    /// 同 Net（无线网络）
    /// </summary>
    [Description("网口")]
    Wifi = Net,

    /// <summary>
    /// 同 Usb
    /// </summary>
    [Description("USB")]
    USB = Usb,

    /// <summary>
    /// 同 Driver
    /// </summary>
    [Description("驱动")]
    Drive = Driver,

    /// <summary>
    /// 同 Driver
    /// </summary>
    [Description("驱动")]
    驱动 = Driver,

    /// <summary>
    /// 同 Driver（Windows 驱动打印机）
    /// </summary>
    [Description("驱动")]
    Win = Driver,

    /// <summary>
    /// 同 Driver（本机已安装的打印机）
    /// </summary>
    [Description("驱动")]
    Local = Driver,
}
