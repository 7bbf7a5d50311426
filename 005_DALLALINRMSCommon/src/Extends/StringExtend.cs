namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtend
    {
        #region 判空

        /// <summary>
        /// 是否为 null 或空字符串
        /// </summary>
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// 是否为 null、空或全空白
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// 是否有非空白内容
        /// </summary>
        public static bool IsNotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// 是否非空（不为 null 且长度大于 0）
        /// </summary>
        public static bool IsNotEmpty(this string value) => !string.IsNullOrEmpty(value);

        /// <summary>
        /// 为 null 时返回替代值
        /// </summary>
        public static string IfNull(this string value, string defaultValue) => value ?? defaultValue;

        #endregion

        #region 转换

        /// <summary>
        /// 转换为整数，失败返回默认值
        /// </summary>
        public static int ToInt(this string value, int defaultValue = 0) => TryConvertUtil.ToInt(value, defaultValue);

        /// <summary>
        /// 逗号分隔的数字串转为整数列表，不是数字的项略过，例如 "1,2,x,3" 得 [1,2,3]
        /// </summary>
        public static List<int> StringToIntList(this string value, char separator = ',')
        {
            var result = new List<int>();
            if (string.IsNullOrWhiteSpace(value)) return result;
            foreach (var part in value.Split(separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (int.TryParse(part, out var n)) result.Add(n);
            }
            return result;
        }

        /// <summary>
        /// 是否全部由数字 0-9 组成（null 或空串为否）
        /// </summary>
        public static bool IsNumber(this string value) => CommonUtil.IsNumber(value);

        /// <summary>
        /// 手机号中间四位替换为 *，例如 13812345678 得 138****5678；不足 7 位原样返回
        /// </summary>
        public static string HideMoblie(this string mobile) => CommonUtil.HideMoblie(mobile);

        #endregion

        #region 比较

        /// <summary>
        /// 忽略大小写判断结尾
        /// </summary>
        public static bool EndsWithIgnoreCase(this string value, string suffix)
        {
            if (value == null || suffix == null) return false;
            return value.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
