/*
 * Gathers small stateless helpers. The object extensions delegate to ConvertHelper with fixed
 * defaults: 0, an empty string, or 1900-01-01 for dates. Other helpers check strings for
 * emptiness, read an enum's DescriptionAttribute and format dates as yyyy-MM-dd. CommonHelper
 * turns numbers into Chinese characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DALLALIN.RMS.Models.Helpers
{
    /// <summary>
    /// 通用扩展方法工具类
    /// </summary>
    internal static class ExtensionMethods
    {
        #region 类型转换扩展方法

        /// <summary>
        /// 转换为字符串，为空时返回空字符串
        /// </summary>
        public static string ToStr(this object value) => ConvertHelper.ToStr(value);

        /// <summary>
        /// 转换为整数
        /// </summary>
        public static int ToInt(this object value) => ConvertHelper.ToInt(value, 0);

        /// <summary>
        /// 转换为长整数
        /// </summary>
        public static long ToLong(this object value) => ConvertHelper.ToLong(value, 0L);

        /// <summary>
        /// 转换为金额
        /// </summary>
        public static decimal ToDecimal(this object value) => ConvertHelper.ToDecimal(value, decimal.Zero);

        /// <summary>
        /// 转换为日期时间
        /// </summary>
        public static DateTime ToDateTime(this object value) => ConvertHelper.ToDateTime(value, new DateTime(1900, 1, 1));

        #endregion

        #region 验证扩展方法

        /// <summary>
        /// 检查字符串是否为空（null或empty）
        /// </summary>
        public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// 检查字符串是否为空或空白
        /// </summary>
        public static bool IsBlank(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// 安全的字符串转换，null值返回空字符串
        /// </summary>
        public static string SafeString(this string value) => value ?? string.Empty;

        #endregion

        #region 枚举扩展方法

        /// <summary>
        /// 获取枚举的描述信息
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // Finds the field whose name matches the enum value's text. An undefined value or a
            // flag combination gives a number or a comma list from ToString, no field matches, and
            // field is null.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            // Falls back to the member name when no DescriptionAttribute is present, so the result
            // is never null.
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// 获取枚举的描述信息（简化版）
        /// </summary>
        public static string GetDesc(this Enum value) => GetDescription(value);

        #endregion

        #region 日期扩展方法

        /// <summary>
        /// 格式化日期为字符串
        /// </summary>
        /// <param name="value">日期时间</param>
        /// <returns>格式化后的日期字符串</returns>
        public static string ToDateString(this DateTime value) => value.ToString("yyyy-MM-dd");

        #endregion
    }

    /// <summary>
    /// 公共业务逻辑工具类
    /// </summary>
    internal static class CommonHelper
    {
        #region 数字辅助方法

        /// <summary>
        /// 将数字转换为中文数字（0-9）
        /// </summary>
        /// <param name="number">要转换的数字</param>
        /// <returns>中文数字字符串</returns>
        public static string ToChineseDigit(int number)
        {
            string[] digits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
            // Only 0 through 9 map to a character; 12 or -1 come back as the plain text "12" or
            // "-1".
            return number >= 0 && number < digits.Length ? digits[number] : number.ToString();
        }

        /// <summary>
        /// 将数字列表转换为中文列表描述
        /// </summary>
        /// <param name="numbers">数字列表</param>
        /// <param name="separator">分隔符</param>
        /// <returns>中文列表字符串</returns>
        public static string ToChineseList(List<int> numbers, string separator = "、")
        {
            var builder = new StringBuilder();
            foreach (var number in numbers)
            {
                // The separator goes before an entry only when the builder already holds text, so
                // the first non-empty entry has no leading separator.
                if (builder.Length > 0)
                    builder.Append(separator);

                string text;
                // 0 maps to 日 rather than 零 and 1 to 6 map to their numerals, so [1, 3, 0] becomes
                // 一、三、日.
                switch (number)
                {
                    case 0: text = "日"; break;
                    case 1: text = "一"; break;
                    case 2: text = "二"; break;
                    case 3: text = "三"; break;
                    case 4: text = "四"; break;
                    case 5: text = "五"; break;
                    case 6: text = "六"; break;
                    // Values outside 0 to 6 append nothing but still count for separators once
                    // text exists. [1, 7, 2] gives 一、、二, while a leading 7 in [7, 1] adds neither
                    // text nor separator.
                    default: text = string.Empty; break;
                }
                builder.Append(text);
            }
            return builder.ToString();
        }

        #endregion
    }

    /// <summary>
    /// 日志辅助类
    /// </summary>
    internal static class LogHelper
    {
        /// <summary>
        /// 记录警告日志（空实现）
        /// </summary>
        /// <param name="message">日志消息</param>
        /// <param name="exception">异常对象（可选）</param>
        public static void Warn(string message, Exception exception = null)
        {
        }
    }
}
