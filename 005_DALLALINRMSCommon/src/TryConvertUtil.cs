/*
 * Converts loosely typed values to primitive types without throwing. The shared Text helper turns
 * null and DBNull into null and other values into trimmed invariant-culture text. Each To method
 * then tries the matching TryParse and returns the caller's default on failure. Values already of
 * the target type are returned directly for decimal, int, long and DateTime. Numbers always parse
 * with the invariant culture, while dates try the current culture first.
 */
using System.Globalization;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 安全转换：null、DBNull、空串或格式错误时返回默认值，不抛异常
    /// </summary>
    public static class TryConvertUtil
    {
        /// <summary>
        /// IFormattable values are formatted with the invariant culture, so a double 1.5 becomes
        /// 1.5 and parses back the same under any current culture.
        /// </summary>
        private static string Text(object value)
        {
            if (value == null || value is DBNull) return null;
            var s = value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
            return s?.Trim();
        }

        /// <summary>
        /// 转为字符串，null 或 DBNull 得空字符串
        /// </summary>
        public static string ToString(object value) => value == null || value is DBNull ? string.Empty : value.ToString();

        /// <summary>
        /// 转为金额；可带千分位
        /// </summary>
        public static decimal ToDecimal(object value, decimal defaultValue = 0m)
        {
            if (value is decimal d) return d;
            var s = Text(value);
            if (string.IsNullOrEmpty(s)) return defaultValue;
            // Number accepts a sign, thousands separators and a decimal point, and AllowExponent
            // adds forms such as 1E3, which gives 1000.
            return decimal.TryParse(s, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        }

        /// <summary>
        /// 转为整数；带小数的数字截去小数部分（"3.9" 得 3），超出范围得默认值
        /// </summary>
        public static int ToInt(object value, int defaultValue = 0)
        {
            if (value is int i) return i;
            var s = Text(value);
            if (string.IsNullOrEmpty(s)) return defaultValue;
            // Whole-number text is parsed directly. Text such as 3.9 fails here and moves on to
            // the decimal path.
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r)) return r;
            // The range check keeps the cast from overflowing, so 3000000000 gives the default.
            // Truncate drops the fraction toward zero: 3.9 gives 3 and -3.9 gives -3.
            if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) && d >= int.MinValue && d <= int.MaxValue)
                return (int)decimal.Truncate(d);
            return defaultValue;
        }

        /// <summary>
        /// 转为无符号整数，负数或格式错误得默认值
        /// </summary>
        public static uint ToUInt(object value, uint defaultValue = 0u)
        {
            var s = Text(value);
            // TryParse returns false for null text, so null and DBNull fall to the default.
            // Negative or fractional text such as -1 or 3.9 also gives the default.
            return uint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        }

        /// <summary>
        /// 转为短整数
        /// </summary>
        public static short ToShort(object value, short defaultValue = 0)
        {
            var s = Text(value);
            return short.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        }

        /// <summary>
        /// 转为长整数；带小数的数字截去小数部分
        /// </summary>
        public static long ToLong(object value, long defaultValue = 0L)
        {
            if (value is long l) return l;
            var s = Text(value);
            if (string.IsNullOrEmpty(s)) return defaultValue;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r)) return r;
            // Same two-step parse as ToInt, with the range check against the long limits.
            if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) && d >= long.MinValue && d <= long.MaxValue)
                return (long)decimal.Truncate(d);
            return defaultValue;
        }

        /// <summary>
        /// 转为无符号长整数
        /// </summary>
        public static ulong ToUInt64(object value, ulong defaultValue = 0ul)
        {
            var s = Text(value);
            return ulong.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        }

        /// <summary>
        /// 转为单精度浮点
        /// </summary>
        public static float ToFloat(object value, float defaultValue = 0f)
        {
            var s = Text(value);
            // Float allows exponents and a decimal point but no thousands separators, so 1,000
            // gives the default.
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        }

        /// <summary>
        /// 转为日期时间，失败得 DateTime.MinValue
        /// </summary>
        public static DateTime ToDateTime(object value) => ToDateTime(value, DateTime.MinValue);

        /// <summary>
        /// 转为日期时间，失败得默认值
        /// </summary>
        public static DateTime ToDateTime(object value, DateTime defaultValue)
        {
            if (value is DateTime dt) return dt;
            // Uses plain ToString rather than Text, so a non-DateTime value is rendered in the
            // current culture before parsing.
            var s = value == null || value is DBNull ? null : value.ToString()?.Trim();
            if (string.IsNullOrEmpty(s)) return defaultValue;
            // The current culture is tried first, so an ambiguous day and month order follows
            // local settings. The invariant culture is only a second attempt.
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out var r)) return r;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out r)) return r;
            return defaultValue;
        }
    }
}
