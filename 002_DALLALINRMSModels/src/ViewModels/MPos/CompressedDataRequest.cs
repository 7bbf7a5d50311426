namespace DALLALIN.RMS.Models.ViewModels.MPos;

/// <summary>
/// 压缩数据的请求
/// </summary>
public class CompressedDataRequest
{
    /// <summary>
    /// 压缩后的数据（base64格式）
    /// </summary>
    public string data { get; set; }
}
