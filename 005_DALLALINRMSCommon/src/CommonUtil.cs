/*
 * Stateless helpers for display and IDs: masking phone numbers and other text with asterisks,
 * formatting dish quantities and elapsed times, turning Chinese text into pinyin initials by
 * GB2312 code, and encoding numbers and colours. Only ToFirstChineseSpell uses shared state, the
 * lazily created GB2312 encoding. The masking methods return an empty string for null input
 * instead of throwing.
 */
using System.Globalization;
using System.Text;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 通用工具：脱敏、数量格式、时长描述、拼音首字母、颜色、编码
    /// </summary>
    public static class CommonUtil
    {
        #region 脱敏

        /// <summary>
        /// 手机号中间四位替换为 *，例如 13812345678 得 138****5678；不足 7 位原样返回
        /// </summary>
        public static string HideMoblie(string mobile)
        {
            // Length 7 is the shortest input that still has all four masked positions (indices
            // 3-6). The tail from index 7 can be shorter than four digits, so a 9-digit input
            // keeps only its last two.
            if (string.IsNullOrEmpty(mobile) || mobile.Length < 7) return mobile ?? string.Empty;
            return mobile.Substring(0, 3) + "****" + mobile.Substring(7);
        }

        /// <summary>
        /// 手机号脱敏：保留前 3 位与后 4 位，中间全部替换为 *；不足 8 位原样返回
        /// </summary>
        public static string MaskPhoneNumber(string phone)
        {
            if (string.IsNullOrEmpty(phone) || phone.Length < 8) return phone ?? string.Empty;
            // The star count grows with the length, so the output is as long as the input. 11
            // digits give 3 + 4 stars + 4, and 12 digits give 3 + 5 stars + 4.
            return phone.Substring(0, 3) + new string('*', phone.Length - 7) + phone.Substring(phone.Length - 4);
        }

        /// <summary>
        /// 把中间一段替换为 *：隐藏长度为总长乘以比例（四舍五入），且不少于 minHideLength（不超过总长），隐藏段居中
        /// </summary>
        /// <param name="value">原文</param>
        /// <param name="percentage">隐藏比例 0-1</param>
        /// <param name="minHideLength">最少隐藏字符数</param>
        public static string HideMiddleByPercentage(string value, double percentage, int minHideLength)
        {
            if (string.IsNullOrEmpty(value)) return value ?? string.Empty;
            var len = value.Length;
            // Percentages outside 0-1 are clamped first. A 10-character value at 0.35 gives 3.5,
            // which rounds away from zero to 4.
            var hide = (int)Math.Round(len * Math.Clamp(percentage, 0d, 1d), MidpointRounding.AwayFromZero);
            // The minimum wins over the percentage but is capped at the full length, so a large
            // minHideLength masks the whole string.
            hide = Math.Min(Math.Max(hide, minHideLength), len);
            if (hide <= 0) return value;
            // Integer division puts any odd leftover on the right. Hiding 4 of 10 characters
            // starts at index 3, giving abc****hij.
            var start = (len - hide) / 2;
            return value.Substring(0, start) + new string('*', hide) + value.Substring(start + hide);
        }

        #endregion

        #region 数量与时长

        /// <summary>
        /// 菜品数量显示：最多 3 位小数，去掉末尾的 0，例如 2.500 得 "2.5"，3.0 得 "3"
        /// </summary>
        public static string ToFixDishNum(decimal num) => Math.Round(num, 3, MidpointRounding.AwayFromZero).ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>
        /// 去掉小数末尾的 0（数值不变），例如 12.50 得 12.5，3.00 得 3
        /// </summary>
        public static decimal RemoveTrailingZeros(this decimal value) => value / 1.0000000000000000000000000000m;

        /// <summary>
        /// 从 beginTime 到现在的时长描述：不足 1 分钟“刚刚”，不足 1 小时“X分钟”，不足 1 天“X小时Y分钟”；
        /// 满 1 天时，maxDays 大于 0 则“X天Y小时”（天数最多 maxDays），否则按总小时“X小时Y分钟”
        /// </summary>
        public static string GetTimeSpanDesc(DateTime beginTime, int maxDays = 0)
        {
            // A beginTime later than now gives a negative span, which falls into the first branch.
            var span = RMSDateTime.Now - beginTime;
            if (span < TimeSpan.FromMinutes(1)) return "刚刚";
            if (span < TimeSpan.FromHours(1)) return $"{(int)span.TotalMinutes}分钟";
            // Without maxDays, multi-day spans stay in hours: 1 day 3 h 20 min gives 27小时20分钟.
            // With maxDays 7 the same span gives 1天3小时, and 10 days give 7天 plus the leftover
            // hours. Minutes are dropped in the day form.
            if (span < TimeSpan.FromDays(1) || maxDays <= 0) return $"{(int)span.TotalHours}小时{span.Minutes}分钟";
            var days = Math.Min((int)span.TotalDays, maxDays);
            return $"{days}天{span.Hours}小时";
        }

        /// <summary>
        /// 时长显示 HH:mm:ss（小时可超过 24），负时长按 0
        /// </summary>
        public static string FormatTimeSpan(TimeSpan span)
        {
            if (span < TimeSpan.Zero) span = TimeSpan.Zero;
            // (long)TotalHours truncates and keeps hours past 24, while Minutes and Seconds are
            // components, so 26 h 5 min 9 s gives 26:05:09.
            return $"{(long)span.TotalHours:00}:{span.Minutes:00}:{span.Seconds:00}";
        }

        /// <summary>
        /// 时长显示，null 得空字符串
        /// </summary>
        public static string FormatTimeSpan(TimeSpan? span) => span.HasValue ? FormatTimeSpan(span.Value) : string.Empty;

        #endregion

        #region 判断

        /// <summary>
        /// 是否全部由数字 0-9 组成（空串为否）
        /// </summary>
        public static bool IsNumber(string value) => !string.IsNullOrEmpty(value) && value.All(c => c >= '0' && c <= '9');

        #endregion

        #region 拼音首字母

        // GB2312 一级汉字按拼音排序，每个首字母的起始区位码
        private static readonly int[] SpellCodes = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string SpellLetters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>
        /// On .NET Core the GB2312 code page can only be looked up after CodePagesEncodingProvider
        /// is registered. Lazy makes the registration happen once, on first use, before the lookup.
        /// </summary>
        private static readonly Lazy<Encoding> Gb2312 = new Lazy<Encoding>(() =>
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding("GB2312");
        });

        /// <summary>
        /// 汉字转拼音首字母（大写），字母数字原样（字母转大写），其它字符略过；例如 "张三2" 得 "ZS2"
        /// </summary>
        public static string ToFirstChineseSpell(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c)) sb.Append(char.ToUpperInvariant(c));
                    continue;
                }
                var bytes = Gb2312.Value.GetBytes(c.ToString());
                // Characters that do not encode to exactly two GB2312 bytes are skipped.
                if (bytes.Length != 2) continue;
                // The two bytes are read as one big-endian number, the form used by the SpellCodes
                // ranges. A code outside every range adds nothing.
                var code = bytes[0] * 256 + bytes[1];
                for (var i = 0; i < SpellLetters.Length; i++)
                {
                    // SpellCodes has one more entry than SpellLetters, so SpellCodes[i + 1] always
                    // exists and serves as the exclusive upper bound for letter i.
                    if (code >= SpellCodes[i] && code < SpellCodes[i + 1])
                    {
                        sb.Append(SpellLetters[i]);
                        break;
                    }
                }
            }
            return sb.ToString();
        }

        #endregion

        #region 编码与颜色

        /// <summary>
        /// 62 进制（0-9a-zA-Z）表示，用作短 ID；负数按绝对值
        /// </summary>
        public static string ConvertTo62(long value)
        {
            const string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            var n = (ulong)(value == long.MinValue ? long.MaxValue : Math.Abs(value));
            if (n == 0) return "0";
            var sb = new StringBuilder();
            while (n > 0)
            {
                // Each remainder is the next lower digit, so it is inserted at the front. For 125
                // the remainders are 1 and then 2, giving "21".
                sb.Insert(0, chars[(int)(n % 62)]);
                n /= 62;
            }
            return sb.ToString();
        }

        /// <summary>
        /// 由新 Guid 得到一个正的长整数 ID
        /// </summary>
        public static long GuidToLongID() => BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0) & long.MaxValue;

        /// <summary>
        /// Base64 文本按给定编码解码
        /// </summary>
        public static string DecodeBase64(Encoding encoding, string base64) => (encoding ?? Encoding.UTF8).GetString(Convert.FromBase64String(base64));

        /// <summary>
        /// HTML 颜色（#RGB、#RRGGBB 或 #AARRGGBB，可不带 #）转为 (红, 绿, 蓝)；格式不对得 (0,0,0)
        /// </summary>
        public static (int red, int green, int blue) HtmlColorToRgb(string htmlColor)
        {
            var hex = (htmlColor ?? string.Empty).Trim().TrimStart('#');
            // The short form doubles each digit, so F80 becomes FF8800, which gives (255, 136, 0).
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => $"{c}{c}"));
            // With eight digits the first two are taken as alpha and dropped, so 80FF0000 gives
            // (255, 0, 0).
            if (hex.Length == 8) hex = hex.Substring(2);
            if (hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb)) return (0, 0, 0);
            return ((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }

        #endregion
    }
}
