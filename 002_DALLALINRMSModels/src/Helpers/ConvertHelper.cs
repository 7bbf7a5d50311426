/*
 * Converts loosely typed values, such as database cells, into int, long, decimal, DateTime or
 * string. When the value is null, DBNull or cannot be parsed, it returns a default the caller
 * supplies. Most conversions parse the value's ToString text with the target type's TryParse.
 * ToInt also casts boxed decimal and float values directly.
 */
using System;

namespace DALLALIN.RMS.Models.Helpers
{
    /// <summary>
    /// 数据转换辅助方法
    /// </summary>
    internal static class ConvertHelper
    {
        /// <summary>
        /// 将对象转换为int类型
        /// </summary>
        /// <param name="value">要转换的对象</param>
        /// <param name="defaultValue">转换失败时的默认值</param>
        /// <returns>转换后的int值或默认值</returns>
        public static int ToInt(object value, int defaultValue = 0)
        {
            // Null and DBNull return the default before any ToString call, so a missing column
            // never throws here.
            if (value == null || Convert.IsDBNull(value)) return defaultValue;
            // A boxed decimal is cast rather than parsed, because text such as "3.7" fails
            // int.TryParse. The cast truncates toward zero, so 3.7 gives 3 and -3.7 gives -3. A
            // decimal outside the int range throws instead of returning the default.
            if (value is decimal) return (int)(decimal)value;
            // Floats are truncated the same way. A double is not matched here and falls through to
            // parsing, so 2.5d fails int.TryParse and yields the default.
            if (value is float) return (int)(float)value;
            else return int.TryParse(value.ToString(), out var i) ? i : defaultValue;
        }

        /// <summary>
        /// 将对象转换为long类型
        /// </summary>
        /// <param name="value">要转换的对象</param>
        /// <param name="defaultValue">转换失败时的默认值</param>
        /// <returns>转换后的long值或默认值</returns>
        public static long ToLong(object value, long defaultValue = 0) => value == null || Convert.IsDBNull(value) ? defaultValue : long.TryParse(value.ToString(), out var l) ? l : defaultValue;

        /// <summary>
        /// 将对象转换为decimal类型
        /// </summary>
        /// <param name="value">要转换的对象</param>
        /// <param name="defValue">转换失败时的默认值</param>
        /// <returns>转换后的decimal值或默认值</returns>
        public static decimal ToDecimal(object value, decimal defValue = 0) => value == null || Convert.IsDBNull(value) ? defValue : decimal.TryParse(value.ToString(), out var result) ? result : defValue;

        /// <summary>
        /// 将对象转换为DateTime类型
        /// </summary>
        /// <param name="value">要转换的对象</param>
        /// <param name="defaultValue">转换失败时的默认值</param>
        /// <returns>转换后的DateTime值或默认值</returns>
        public static DateTime ToDateTime(object value, DateTime defaultValue) => value == null || Convert.IsDBNull(value) ? defaultValue : DateTime.TryParse(value.ToString(), out var dt) ? dt : defaultValue;

        /// <summary>
        /// 将对象转换为字符串类型
        /// </summary>
        /// <param name="value">要转换的对象</param>
        /// <returns>转换后的字符串或空字符串</returns>
        public static string ToStr(object value) => value == null || Convert.IsDBNull(value) ? string.Empty : value.ToString();
    }
}
