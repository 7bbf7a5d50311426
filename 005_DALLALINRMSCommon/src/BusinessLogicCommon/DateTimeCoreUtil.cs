/*
 * Provides date helpers for business code. The default-date check and the lunar and festival
 * lookups forward to existing extension and DateTimeUtil methods; only the duration text is
 * computed here.
 */
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.BusinessLogicCommon
{
    /// <summary>
    /// 业务用日期工具：未设置日期判断、时长显示、农历与节日（同 DateTimeUtil）
    /// </summary>
    public static class DateTimeCoreUtil
    {
        #region 判断

        /// <summary>
        /// 是否为默认（未设置）日期：DateTime.MinValue 或 1900-01-01 及以前
        /// </summary>
        public static bool IsDefaultDateTime(DateTime value) => value.IsDefaultDateTime();

        #endregion

        #region 时长

        /// <summary>
        /// 两个时间之差的显示（早于开始时间按 0 计）：
        /// format 为 0 得“HH:mm:ss”（小时可超过 24）；其余得“X天X小时X分钟”，略去为 0 的前置单位，不足 1 分钟得“X秒”
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="format">0：HH:mm:ss；1：中文单位</param>
        public static string GetTimeDifferenceFormatted(DateTime begin, DateTime end, int format = 1)
        {
            var span = end - begin;
            // The span is clamped to zero, so an end before the begin gives "0秒" in the unit
            // format.
            if (span < TimeSpan.Zero) span = TimeSpan.Zero;
            if (format == 0) return span.ToHourMinuteSecondString();
            // Each unit is shown only while the span stays below the next unit up. For example, 45
            // seconds gives "45秒", 90 seconds gives "1分钟", and exactly 3 hours gives "3小时0分钟".
            if (span.TotalMinutes < 1) return $"{span.Seconds}秒";
            if (span.TotalHours < 1) return $"{span.Minutes}分钟";
            if (span.TotalDays < 1) return $"{span.Hours}小时{span.Minutes}分钟";
            // Seconds are dropped once the span reaches a minute. For example, 1 day, 2 hours, 5
            // minutes and 30 seconds gives "1天2小时5分钟".
            return $"{(int)span.TotalDays}天{span.Hours}小时{span.Minutes}分钟";
        }

        #endregion

        #region 农历与节日

        /// <summary>
        /// 农历日，例如“初一”
        /// </summary>
        public static string GetChinaDay(DateTime date) => DateTimeUtil.GetChinaDay(date);

        /// <summary>
        /// 二十四节气名，不是节气得空字符串
        /// </summary>
        public static string GetSolarTerm(DateTime date) => DateTimeUtil.GetSolarTerm(date);

        /// <summary>
        /// 公历节日，不是节日得空字符串
        /// </summary>
        public static string GetHoliday(DateTime date) => DateTimeUtil.GetHoliday(date);

        /// <summary>
        /// 农历节日，不是节日得空字符串
        /// </summary>
        public static string GetChinaHoliday(DateTime date) => DateTimeUtil.GetChinaHoliday(date);

        #endregion
    }
}
