using DALLALIN.RMS.Models.Helpers;

namespace DALLALIN.RMS.Models
{
    /// <summary>
    /// 展示用的编码工具
    /// </summary>
    internal static class Tool
    {
        /// <summary>
        /// 脱敏手机号（保留前3位和后4位）
        /// </summary>
        public static string EncodePhoneNumber(string phone) => MaskHelper.MaskPhone(phone);
    }
}
