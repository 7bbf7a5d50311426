using System.ComponentModel;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 是否（数据中 1 表示是）
    /// </summary>
    public enum IfEnum
    {
        /// <summary>
        /// 是
        /// </summary>
        [Description("是")]
        Yes = 1,
    }
}
