/*
 * Decides whether a coupon template can be used at this moment, based on its JSON time
 * configuration. The template comes from the in-memory DataCache. An empty or null configuration
 * means there is no restriction, while JSON that cannot be parsed means unusable. The checks run
 * cheapest first: validity dates, weekly or monthly cycle, time-of-day periods and disabled date
 * ranges, all against one captured "now". Only then, and only if the template disables statutory
 * holidays, is the holiday table queried.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Activity;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 优惠券服务
    /// </summary>
    public class CouponService : CommonBusiness
    {
        /// <summary>
        /// 校验券模板当前是否可用：模板存在且未删除，且当前时间满足其有效期、可用周期、时段、禁用日期和节假日设置
        /// </summary>
        /// <param name="couponTemplateRecordId">券模板记录Id</param>
        public async Task<bool> CouponVerify(long couponTemplateRecordId)
        {
            var template = DataCache.Instance.CouponTemplateRecord.Find(t => t.CouponTemplateRecordId == couponTemplateRecordId);
            if (template == null)
            {
                return false;
            }
            // No time configuration means the template is usable whenever it exists.
            if (template.TimeConfig.IsNullOrWhiteSpace())
            {
                return true;
            }

            CouponTimeConfig config;
            try
            {
                config = JsonConvert.DeserializeObject<CouponTimeConfig>(template.TimeConfig);
            }
            catch (JsonException ex)
            {
                LogUtil.Error($"券模板时间配置格式错误：{couponTemplateRecordId}", ex);
                return false;
            }
            if (config == null)
            {
                return true;
            }

            // One timestamp is used for every check, so a call that runs across midnight cannot
            // mix two days.
            var now = DateTime.Now;
            if (!IsInValidityPeriod(config, now) || !IsInCycle(config, now) || !IsInTimePeriods(config, now))
            {
                return false;
            }
            // Disabled ranges include both ends.
            if (config.DisableDates != null && config.DisableDates.Any(t => now >= t.BeginTime && now <= t.EndTime))
            {
                return false;
            }
            if (config.IsDisableStatutoryHoliday)
            {
                var today = now.Date;
                var tomorrow = today.AddDays(1);
                // Matches any holiday row dated within today, whatever its time part, that has
                // StatusCode 1.
                if (await GetDb().Queryable<BiHolidaysInfo>().AnyAsync(t => t.HolidayDate >= today && t.HolidayDate < tomorrow && t.StatusCode == 1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 固定时间段有效期：开始日期当天起至结束日期当天止
        /// </summary>
        private static bool IsInValidityPeriod(CouponTimeConfig config, DateTime now)
        {
            // Other validity types, such as a period relative to receipt, are not checked against
            // the template here.
            if (config.ValidityPeriodType != ValidityPeriodType.FixedTime)
            {
                return true;
            }
            if (config.BeginDate.HasValue && now < config.BeginDate.Value.Date)
            {
                return false;
            }
            // Compares against midnight after EndDate, so the whole end day counts. A time part
            // stored on BeginDate or EndDate is ignored.
            if (config.EndDate.HasValue && now >= config.EndDate.Value.Date.AddDays(1))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 可用周期：每周的星期（0为星期日）、每月的日期
        /// </summary>
        private static bool IsInCycle(CouponTimeConfig config, DateTime now)
        {
            switch (config.Cycle)
            {
                case MemCycleType.Week:
                    // DayOfWeek casts Sunday to 0 and Saturday to 6, which matches the 0-is-Sunday
                    // numbering. An empty list means every day.
                    return config.WeekDays.IsNullOrEmpty() || config.WeekDays.Contains((int)now.DayOfWeek);
                case MemCycleType.Month:
                    return config.MonthDays.IsNullOrEmpty() || config.MonthDays.Contains(now.Day);
                default:
                    return true;
            }
        }

        /// <summary>
        /// 可用时段（非全天可用时）
        /// </summary>
        private static bool IsInTimePeriods(CouponTimeConfig config, DateTime now)
        {
            if (config.IsAllDay || config.TimePeriods.IsNullOrEmpty())
            {
                return true;
            }
            var time = now.TimeOfDay;
            return config.TimePeriods.Any(t =>
            {
                var begin = new TimeSpan(t.BeginHour, t.BeginMinute, 0);
                // Seconds are 59 at the end so that the end minute counts in full. For example,
                // 22:00–02:00 wraps past midnight: 23:30 passes through time >= begin, 01:30
                // through time <= end, and 12:00 fails both.
                var end = new TimeSpan(t.EndHour, t.EndMinute, 59);
                // 结束早于开始为跨零点时段
                return begin <= end ? time >= begin && time <= end : time >= begin || time <= end;
            });
        }
    }
}
