/*
 * Connection settings for a device: model and connection mode as integer codes, plus serial-port
 * identifiers and an IP address with port held as strings.
 */
namespace DALLALIN.RMS.Models.ViewModels.Configs;

public class IntelligentSettingVModel
{
    /// <summary>
    /// 设备型号
    /// </summary>
    public int DeviceModel { get; set; }

    /// <summary>
    /// 连接方式
    /// </summary>
    public int IntelligentConnectionModel { get; set; }

    public string OCMSerial { get; set; }

    public string PortBaudRateSerial { get; set; }

    public string PortFrameStructureSerial { get; set; }

    public string IpAddress { get; set; }

    public string IpPort { get; set; }
}
