namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    /// <summary>
    /// E菜谱图片条目（网络图片）。
    /// Image：图片地址。
    /// FullName：图片名称。
    /// </summary>
    public record EMenuImageItem(string Image, string FullName);
    /// <summary>
    /// E菜谱图片条目（本地图片）。
    /// Bytes：图片字节数组。
    /// MimeType：图片 MIME 类型，如 image/jpeg、image/png。
    /// </summary>
    public record EMenuImageBytesItem(byte[] Bytes, string MimeType) { }
}
