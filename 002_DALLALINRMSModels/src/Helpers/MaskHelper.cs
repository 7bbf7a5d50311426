/*
 * Masks phone numbers for display by hiding their middle characters.
 */
namespace DALLALIN.RMS.Models.Helpers
{
    /// <summary>
    /// 数据脱敏工具类
    /// </summary>
    internal static class MaskHelper
    {
        /// <summary>
        /// 脱敏手机号
        /// </summary>
        /// <param name="phone">原始手机号</param>
        /// <returns>脱敏后的手机号</returns>
        public static string MaskPhone(string phone)
        {
            // Null becomes empty, and blank input or input under 7 characters is returned as is.
            // Keeping 3 plus 4 characters needs at least 7, so 13812345678 becomes 138****5678.
            if (string.IsNullOrWhiteSpace(phone) || phone.Length < 7) return phone ?? string.Empty;
            // 保留前3位和后4位，中间用*号代替
            return phone.Substring(0, 3) + "****" + phone.Substring(phone.Length - 4);
        }
    }
}
