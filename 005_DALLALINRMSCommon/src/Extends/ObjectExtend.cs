/*
 * Extension methods that convert loosely typed values, such as database fields, into strings,
 * numbers, dates and booleans. Every conversion except ToBool is passed to TryConvertUtil together
 * with a default value. ToBool parses the value itself.
 */
using System.Globalization;

namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 对象转换扩展：转换失败时返回默认值，不抛异常
    /// </summary>
    public static class ObjectExtend
    {
        #region 类型转换

        /// <summary>
        /// 转换为字符串，null 或 DBNull 返回空字符串
        /// </summary>
        public static string ToStr(this object value) => TryConvertUtil.ToString(value);

        /// <summary>
        /// 转换为整数，失败返回默认值
        /// </summary>
        public static int ToInt(this object value, int defaultValue = 0) => TryConvertUtil.ToInt(value, defaultValue);

        /// <summary>
        /// 转换为长整数，失败返回默认值
        /// </summary>
        public static long ToLong(this object value, long defaultValue = 0L) => TryConvertUtil.ToLong(value, defaultValue);

        /// <summary>
        /// 转换为金额，失败返回默认值
        /// </summary>
        public static decimal ToDecimal(this object value, decimal defaultValue = 0m) => TryConvertUtil.ToDecimal(value, defaultValue);

        /// <summary>
        /// 转换为日期时间，失败返回 DateTime.MinValue
        /// </summary>
        public static DateTime ToDateTime(this object value) => TryConvertUtil.ToDateTime(value, DateTime.MinValue);

        /// <summary>
        /// 转换为日期时间，失败返回默认值
        /// </summary>
        public static DateTime ToDateTime(this object value, DateTime defaultValue) => TryConvertUtil.ToDateTime(value, defaultValue);

        /// <summary>
        /// 转换为布尔值：true/false、1/0 （不区分大小写），其余返回 false
        /// </summary>
        public static bool ToBool(this object value)
        {
            if (value == null || value is DBNull) return false;
            if (value is bool b) return b;
            // Values that are not bool are turned into invariant text first, so numbers use a dot
            // as the decimal separator.
            var s = Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim();
            if (string.IsNullOrEmpty(s)) return false;
            // bool.TryParse ignores case, so TRUE and false both parse.
            if (bool.TryParse(s, out var r)) return r;
            // Any other text that parses as a nonzero number is true. "1", "2" and "-0.5" give
            // true, while "0" and "abc" give false.
            return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var d) && d != 0;
        }

        #endregion
    }
}
