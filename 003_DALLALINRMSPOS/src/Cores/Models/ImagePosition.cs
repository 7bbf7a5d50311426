namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 图片位置
    /// </summary>
    public enum ImagePosition
    {
        /// <summary>
        /// Only Local is defined here; its value 1 matches ImageSource.Local, so keep the two in
        /// step.
        /// </summary>
        Local = 1,
    }

    /// <summary>
    /// 图片来源
    /// </summary>
    public enum ImageSource
    {
        /// <summary>
        /// 本地服务器
        /// </summary>
        Local = 1,

        /// <summary>
        /// 在线存储
        /// </summary>
        Online = 3
    }
}
