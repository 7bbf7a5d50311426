using System.Globalization;

namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 金额扩展
    /// </summary>
    public static class DecimalExtend
    {
        /// <summary>
        /// 四舍五入（远离零）保留指定位小数
        /// </summary>
        public static decimal ToFixed(this decimal value, int digits = 2) => Math.Round(value, digits, MidpointRounding.AwayFromZero);

        /// <summary>
        /// 四舍五入保留指定位小数，null 视为 0
        /// </summary>
        public static decimal ToFixed(this decimal? value, int digits = 2) => ToFixed(value ?? 0m, digits);

        /// <summary>
        /// 四舍五入后按固定位数输出字符串，例如 1.5 保留 2 位得 "1.50"
        /// </summary>
        public static string ToFixedStr(this decimal value, int digits = 2) => ToFixed(value, digits).ToString("F" + digits, CultureInfo.InvariantCulture);

        /// <summary>
        /// 四舍五入后按固定位数输出字符串，null 视为 0
        /// </summary>
        public static string ToFixedStr(this decimal? value, int digits = 2) => ToFixedStr(value ?? 0m, digits);

        /// <summary>
        /// 金额转字符串：去掉小数末尾多余的 0，例如 12.50 得 "12.5"，3.00 得 "3"
        /// </summary>
        public static string DecimalToStr(this decimal value) => value.ToString("0.############################", CultureInfo.InvariantCulture);

        /// <summary>
        /// 金额转字符串，null 得空字符串
        /// </summary>
        public static string DecimalToStr(this decimal? value) => value.HasValue ? DecimalToStr(value.Value) : string.Empty;
    }
}
