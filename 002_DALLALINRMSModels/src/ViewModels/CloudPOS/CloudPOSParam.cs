namespace DALLALIN.RMS.Models.ViewModels.CloudPOS;

/// <summary>
/// Envelope for a request sent to a remote till; Param carries the payload as a string to be
/// decoded per RequestType.
/// </summary>
public class CloudPOSParam
{
    /// <summary>
    /// 请求类型
    /// </summary>
    public int RequestType { get; set; }

    /// <summary>
    /// 请求流水号
    /// </summary>
    public string RequestGuid { get; set; }

    /// <summary>
    /// 参数
    /// </summary>
    public string Param { get; set; }

    /// <summary>
    /// 请求员工编码
    /// </summary>
    public string StaffSerial { get; set; }

    /// <summary>
    /// 时间戳
    /// </summary>
    public DateTime TimeStamp { get; set; }

    /// <summary>
    /// 请求设备号
    /// </summary>
    public string DeviceId { get; set; }
}
