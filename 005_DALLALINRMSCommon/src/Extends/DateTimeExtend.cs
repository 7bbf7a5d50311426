namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 日期时间扩展
    /// </summary>
    public static class DateTimeExtend
    {
        /// <summary>
        /// 视为“未设置”的日期上限：1900-01-01 及以前
        /// </summary>
        private static readonly DateTime NullDateLimit = new DateTime(1900, 1, 1);

        #region 判断

        /// <summary>
        /// 是否为默认（未设置）日期：DateTime.MinValue 或 1900-01-01 及以前
        /// </summary>
        public static bool IsDefaultDateTime(this DateTime value) => value <= NullDateLimit;

        #endregion

        #region 格式化

        /// <summary>
        /// yyyy-MM-dd
        /// </summary>
        public static string ToDateString(this DateTime value) => value.ToString("yyyy-MM-dd");

        /// <summary>
        /// yyyy-MM-dd，null 得空字符串
        /// </summary>
        public static string ToDateString(this DateTime? value) => value.HasValue ? ToDateString(value.Value) : string.Empty;

        /// <summary>
        /// HH:mm:ss
        /// </summary>
        public static string ToTimeString(this DateTime value) => value.ToString("HH:mm:ss");

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string ToDateTimeString(this DateTime value) => value.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss，null 得空字符串
        /// </summary>
        public static string ToDateTimeString(this DateTime? value) => value.HasValue ? ToDateTimeString(value.Value) : string.Empty;

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss（与 ToDateTimeString 相同，用于显示到秒）
        /// </summary>
        public static string ToDateHHmmssString(this DateTime value) => value.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss，null 得空字符串
        /// </summary>
        public static string ToDateHHmmssString(this DateTime? value) => value.HasValue ? ToDateHHmmssString(value.Value) : string.Empty;

        /// <summary>
        /// yyyy-MM-dd HH:mm
        /// </summary>
        public static string ToDateHHMMString(this DateTime value) => value.ToString("yyyy-MM-dd HH:mm");

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss；未设置的日期（见 IsDefaultDateTime）得空字符串
        /// </summary>
        public static string ToDateTimeStringFilterNullDate(this DateTime value) => value.IsDefaultDateTime() ? string.Empty : ToDateTimeString(value);

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss；null 或未设置的日期得空字符串
        /// </summary>
        public static string ToDateTimeStringFilterNullDate(this DateTime? value) => value.HasValue ? ToDateTimeStringFilterNullDate(value.Value) : string.Empty;

        /// <summary>
        /// 当天最后一秒：yyyy-MM-dd 23:59:59
        /// </summary>
        public static string ToDateMaxString(this DateTime value) => value.ToString("yyyy-MM-dd") + " 23:59:59";

        /// <summary>
        /// 当天最后一秒，null 得空字符串
        /// </summary>
        public static string ToDateMaxString(this DateTime? value) => value.HasValue ? ToDateMaxString(value.Value) : string.Empty;

        /// <summary>
        /// HH:mm
        /// </summary>
        public static string ToHourMinuteString(this DateTime value) => value.ToString("HH:mm");

        /// <summary>
        /// 时段 HH:mm（只取一天内的小时与分钟）
        /// </summary>
        public static string ToHourMinuteString(this TimeSpan value) => $"{value.Hours:00}:{value.Minutes:00}";

        /// <summary>
        /// 时长 HH:mm:ss，小时可超过 24，负时长按 0 计
        /// </summary>
        public static string ToHourMinuteSecondString(this TimeSpan value)
        {
            if (value < TimeSpan.Zero) value = TimeSpan.Zero;
            return $"{(long)value.TotalHours:00}:{value.Minutes:00}:{value.Seconds:00}";
        }

        /// <summary>
        /// 秒数转为“X小时Y分钟”（不足 1 分钟的秒数舍去，负数按 0）；ignoreZero 为 true 时略去为 0 的单位，
        /// 例如 3600 得“1小时”、1800 得“30分钟”，全为 0 得“0分钟”；为 false 时得“1小时0分钟”“0小时30分钟”
        /// </summary>
        /// <param name="seconds">秒数</param>
        /// <param name="ignoreZero">是否略去为 0 的单位</param>
        public static string ToHourMin(this int seconds, bool ignoreZero)
        {
            var totalMinutes = Math.Max(seconds, 0) / 60;
            var hours = totalMinutes / 60;
            var minutes = totalMinutes % 60;
            if (!ignoreZero) return $"{hours}小时{minutes}分钟";
            if (hours == 0) return $"{minutes}分钟";
            return minutes == 0 ? $"{hours}小时" : $"{hours}小时{minutes}分钟";
        }

        #endregion
    }
}
