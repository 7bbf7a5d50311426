/*
 * Date helpers for display: weekday names, Chinese lunar dates from one shared
 * ChineseLunisolarCalendar, Gregorian and lunar holiday names, and the twenty-four solar terms
 * from an approximate solar longitude. ToLunar is the common step behind the lunar day, month and
 * holiday methods. It turns the calendar's 13-month numbering into a month from 1 to 12 plus a
 * leap flag. Holiday and term lookups return an empty string when nothing matches.
 */
using System.Globalization;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 日期工具：星期名称、农历、节日、二十四节气
    /// </summary>
    public static class DateTimeUtil
    {
        #region 星期

        /// <summary>
        /// Indexed by the DayOfWeek value, where Sunday is 0.
        /// </summary>
        private static readonly string[] WeekNumberNames = { "日", "一", "二", "三", "四", "五", "六" };

        /// <summary>
        /// 星期名称：type 为 1 得“星期三”，其余得“周三”；date 为 null 时取当前日期
        /// </summary>
        /// <param name="date">日期，null 为今天</param>
        /// <param name="type">1：星期X；2：周X</param>
        public static string GetCurrentWeekName(DateTime? date, int type)
        {
            var day = (int)(date ?? RMSDateTime.Now).DayOfWeek;
            return (type == 1 ? "星期" : "周") + WeekNumberNames[day];
        }

        /// <summary>
        /// 逗号分隔的星期序号（0-6，0 为星期日，与 DayOfWeek 相同）转为名称，例如 "1,2,0" 得 ["周一","周二","周日"]；
        /// 不是 0-6 的项略过
        /// </summary>
        public static List<string> GetWeekenDayNames(string weeks)
        {
            var result = new List<string>();
            if (string.IsNullOrWhiteSpace(weeks)) return result;
            // ASCII and full-width commas, semicolons and pipes all separate items. For example
            // "1, 7,x,0" gives 周一 and 周日, in input order and with any duplicates kept.
            foreach (var part in weeks.Split(new[] { ',', '，', ';', '|' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (int.TryParse(part, out var n) && n >= 0 && n <= 6) result.Add("周" + WeekNumberNames[n]);
            }
            return result;
        }

        #endregion

        #region 农历

        /// <summary>
        /// A single instance serves every method. Dates outside its supported range make its calls
        /// throw.
        /// </summary>
        private static readonly ChineseLunisolarCalendar LunarCalendar = new ChineseLunisolarCalendar();

        private static readonly string[] LunarMonthNames = { "正月", "二月", "三月", "四月", "五月", "六月", "七月", "八月", "九月", "十月", "冬月", "腊月" };
        private static readonly string[] LunarDayTens = { "初", "十", "廿", "三" };
        private static readonly string[] LunarDigits = { "", "一", "二", "三", "四", "五", "六", "七", "八", "九", "十" };
        private const string CelestialStems = "甲乙丙丁戊己庚辛壬癸";
        private const string TerrestrialBranches = "子丑寅卯辰巳午未申酉戌亥";

        /// <summary>
        /// 农历的年、月（1-12）、是否闰月、日
        /// </summary>
        private static (int year, int month, bool isLeap, int day) ToLunar(DateTime date)
        {
            var d = date.Date;
            var year = LunarCalendar.GetYear(d);
            var month = LunarCalendar.GetMonth(d);
            var day = LunarCalendar.GetDayOfMonth(d);
            // 有闰月的年份有 13 个月：闰月及其后的月份序号比实际月份大 1
            var leapMonth = LunarCalendar.GetLeapMonth(year);
            var isLeap = false;
            // In a year whose leap month follows the fourth, GetLeapMonth returns 5. Sequence
            // month 5 then becomes 4 with the leap flag (闰四月), and sequence month 6 becomes plain
            // month 5.
            if (leapMonth > 0 && month >= leapMonth)
            {
                isLeap = month == leapMonth;
                month -= 1;
            }
            return (year, month, isLeap, day);
        }

        private static string LunarDayName(int day)
        {
            // Round days need their own names, because the general rule would end in an empty
            // digit: 20 would give 廿 alone.
            if (day == 10) return "初十";
            if (day == 20) return "二十";
            if (day == 30) return "三十";
            // Day 3 gives 初三, day 15 gives 十五, and day 23 gives 廿三.
            return LunarDayTens[day / 10] + LunarDigits[day % 10];
        }

        /// <summary>
        /// 农历日，例如“初一”“十五”“廿三”“三十”
        /// </summary>
        public static string GetChinaDay(DateTime date) => LunarDayName(ToLunar(date).day);

        /// <summary>
        /// 农历月，例如“正月”“闰四月”“冬月”“腊月”
        /// </summary>
        public static string GetChinaMonth(DateTime date)
        {
            var lunar = ToLunar(date);
            return (lunar.isLeap ? "闰" : string.Empty) + LunarMonthNames[lunar.month - 1];
        }

        /// <summary>
        /// 农历年（干支），例如“甲辰年”
        /// </summary>
        public static string GetChinaYear(DateTime date)
        {
            // The cycle follows the lunar year, so January dates before the Spring Festival still
            // show the previous year's name.
            var sexagenary = LunarCalendar.GetSexagenaryYear(date.Date);
            var stem = LunarCalendar.GetCelestialStem(sexagenary);
            var branch = LunarCalendar.GetTerrestrialBranch(sexagenary);
            // Stem and branch numbers start at 1, hence the minus one.
            return $"{CelestialStems[stem - 1]}{TerrestrialBranches[branch - 1]}年";
        }

        /// <summary>
        /// 完整农历日期，例如“甲辰年正月初一”
        /// </summary>
        public static string GetChinaDate(DateTime date) => GetChinaYear(date) + GetChinaMonth(date) + GetChinaDay(date);

        #endregion

        #region 节日

        private static readonly Dictionary<string, string> SolarHolidays = new Dictionary<string, string>
        {
            { "0101", "元旦" },
            { "0214", "情人节" },
            { "0308", "妇女节" },
            { "0312", "植树节" },
            { "0501", "劳动节" },
            { "0504", "青年节" },
            { "0601", "儿童节" },
            { "0701", "建党节" },
            { "0801", "建军节" },
            { "0910", "教师节" },
            { "1001", "国庆节" },
            { "1224", "平安夜" },
            { "1225", "圣诞节" },
        };

        private static readonly Dictionary<string, string> LunarHolidays = new Dictionary<string, string>
        {
            { "0101", "春节" },
            { "0115", "元宵节" },
            { "0202", "龙抬头" },
            { "0505", "端午节" },
            { "0707", "七夕" },
            { "0715", "中元节" },
            { "0815", "中秋节" },
            { "0909", "重阳节" },
            { "1208", "腊八节" },
            { "1223", "小年" },
        };

        /// <summary>
        /// 公历节日：固定日期的节日，以及母亲节（五月第二个星期日）、父亲节（六月第三个星期日）；不是节日得空字符串
        /// </summary>
        public static string GetHoliday(DateTime date)
        {
            // Fixed dates are checked first, so they win over the Sunday-based holidays.
            if (SolarHolidays.TryGetValue(date.ToString("MMdd"), out var name)) return name;
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                // Week of the month comes from the day number: days 8-14 are week 2. A Sunday on
                // May 12 gives 母亲节, and a Sunday on June 16 ((16-1)/7+1 = 3) gives 父亲节.
                var week = (date.Day - 1) / 7 + 1;
                if (date.Month == 5 && week == 2) return "母亲节";
                if (date.Month == 6 && week == 3) return "父亲节";
            }
            return string.Empty;
        }

        /// <summary>
        /// 农历节日（闰月不算）：春节、元宵节、端午节、中秋节……以及除夕（腊月最后一天）；不是节日得空字符串
        /// </summary>
        public static string GetChinaHoliday(DateTime date)
        {
            var lunar = ToLunar(date);
            // Days in a leap month never get a lunar holiday, including 除夕.
            if (lunar.isLeap) return string.Empty;
            if (lunar.month == 12)
            {
                // 次日是正月初一，则当天为除夕（腊月可能只有 29 天）
                var next = ToLunar(date.Date.AddDays(1));
                if (next.month == 1 && next.day == 1 && !next.isLeap) return "除夕";
            }
            // Lunar month and day are padded to two digits each, so the 15th of month 8 becomes
            // 0815 (中秋节).
            return LunarHolidays.TryGetValue($"{lunar.month:00}{lunar.day:00}", out var name) ? name : string.Empty;
        }

        #endregion

        #region 节气

        // 太阳视黄经 0° 起每 15° 一个节气
        private static readonly string[] SolarTermNames =
        {
            "春分", "清明", "谷雨", "立夏", "小满", "芒种", "夏至", "小暑", "大暑", "立秋", "处暑", "白露",
            "秋分", "寒露", "霜降", "立冬", "小雪", "大雪", "冬至", "小寒", "大寒", "立春", "雨水", "惊蛰",
        };

        // 北京时间与协调世界时相差 8 小时
        private static readonly TimeSpan ChinaUtcOffset = TimeSpan.FromHours(8);

        /// <summary>
        /// 太阳视黄经（度，0-360），按 Meeus《天文算法》的低精度公式，误差约 0.01°（约 15 分钟）
        /// </summary>
        private static double SunApparentLongitude(DateTime utc)
        {
            // 儒略日（力学时与世界时相差约 69 秒，一并计入）
            var jd = utc.AddSeconds(69).ToOADate() + 2415018.5;
            // t is the distance from Julian day 2451545.0, measured in centuries of 36525 days.
            // Every series below is a polynomial in t.
            var t = (jd - 2451545.0) / 36525.0;
            var l0 = 280.46646 + 36000.76983 * t + 0.0003032 * t * t;
            // This is the mean anomaly, converted to radians because Math.Sin expects radians.
            var m = (357.52911 + 35999.05029 * t - 0.0001537 * t * t) * Math.PI / 180;
            var c = (1.914602 - 0.004817 * t - 0.000014 * t * t) * Math.Sin(m)
                    + (0.019993 - 0.000101 * t) * Math.Sin(2 * m)
                    + 0.000289 * Math.Sin(3 * m);
            var omega = (125.04 - 1934.136 * t) * Math.PI / 180;
            // The constant and the omega term turn true longitude into apparent longitude.
            var lambda = l0 + c - 0.00569 - 0.00478 * Math.Sin(omega);
            // The C# remainder keeps the sign of the dividend, so a negative result is lifted by
            // 360 on the next line.
            lambda %= 360;
            return lambda < 0 ? lambda + 360 : lambda;
        }

        /// <summary>
        /// 二十四节气：该日（北京时间）内太阳视黄经跨过 15° 的整数倍时得节气名，例如 2024-02-04 得“立春”；否则得空字符串
        /// </summary>
        public static string GetSolarTerm(DateTime date)
        {
            // The date is read as a Beijing calendar day. Its midnight minus eight hours is the
            // same instant in UTC.
            var dayStartUtc = date.Date - ChinaUtcOffset;
            var begin = (int)Math.Floor(SunApparentLongitude(dayStartUtc) / 15);
            var end = (int)Math.Floor(SunApparentLongitude(dayStartUtc.AddDays(1)) / 15);
            // The sun moves about one degree a day, so at most one 15° boundary falls inside a
            // day.
            if (begin == end) return string.Empty;
            // The term is named by the sector entered. end % 24 also covers the wrap from sector
            // 23 (345-360°) to sector 0, which gives 春分.
            return SolarTermNames[end % 24];
        }

        #endregion
    }
}
