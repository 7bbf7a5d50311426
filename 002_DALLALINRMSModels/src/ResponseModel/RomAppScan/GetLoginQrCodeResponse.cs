namespace DALLALIN.RMS.Models.ResponseModel.RomAppScan;

/// <summary>
/// 获取二维码返回类
/// </summary>
public class GetLoginQrCodeResponse
{
    /// <summary>
    /// 临时票据
    /// </summary>
    public string TicketId { get; set; } = string.Empty;
    
    /// <summary>
    /// 二维码内容
    /// </summary>
    public string QrCodeContent { get; set; } = string.Empty;
    
    /// <summary>
    /// 过期时间
    /// </summary>
    public string ExpiredTime { get; set; } = string.Empty;
}
