using DALLALIN.RMS.Models.Helpers;

namespace DALLALIN.RMS.Models
{
    /// <summary>
    /// 手机号展示工具
    /// </summary>
    internal static class PhoneHelper
    {
        /// <summary>
        /// 脱敏手机号（保留前3位和后4位）
        /// </summary>
        public static string Mask(string phone) => MaskHelper.MaskPhone(phone);
    }
}
