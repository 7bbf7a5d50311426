/*
 * Checks mainland mobile numbers against one precompiled pattern. Input is trimmed first, and null
 * or blank input is rejected without reaching the regex.
 */
using System.Text.RegularExpressions;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 正则校验
    /// </summary>
    public static class RegexUtil
    {
        private static readonly Regex ChineseMobileRegex = new Regex(@"^1[3-9]\d{9}$", RegexOptions.Compiled);

        /// <summary>
        /// 是否为中国大陆手机号：11 位、1 开头、第二位 3-9
        /// </summary>
        public static bool IsValidChineseMobile(string mobile) => !string.IsNullOrWhiteSpace(mobile) && ChineseMobileRegex.IsMatch(mobile.Trim());
    }
}
