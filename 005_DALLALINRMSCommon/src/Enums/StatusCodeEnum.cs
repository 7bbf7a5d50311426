using System.ComponentModel;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 数据状态码（status_code：1 正常）
    /// </summary>
    public enum StatusCodeEnum
    {
        /// <summary>
        /// 正常
        /// </summary>
        [Description("正常")]
        Normal = 1,

        /// <summary>
        /// 同 Normal（可用）
        /// </summary>
        [Description("正常")]
        Available = Normal,
    }
}
