/*
 * Defines the request for occupying coupons against a consumption order, where ConsumeCoupon gives
 * each coupon id and how many to verify. It also defines a view model that extends
 * CouponTimeConfig with read-only Chinese display strings. No check here enforces the either-or
 * rule between ReleaseTradeNos and RequestNo. Each of the four getters starts from an empty string
 * and fills it only for the cases it recognizes.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Activity;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Coupon;

namespace DALLALIN.RMS.Models.ParamModel.Coupon
{
    /// <summary>
    /// Properties keep their type defaults, so both lists stay null until a caller sets them.
    /// </summary>
    public class CouponOccupyParamModel
    {
        /// <summary>
        /// 会员id
        /// </summary>
        public long MemberId { get; set; }
        /// <summary>
        /// 被释放的订单的流水号，来自售卖流水
        /// </summary>
        public List<string> ReleaseTradeNos { get; set; }
        /// <summary>
        /// 请求单号，当ReleaseTradeNo为空时，则requestNo非空；ReleaseTradeNo和requestNo只会有一个非空，不可都为空，也不可都非空。
        /// 并时校验中间表的request_no对应的占用是否存在，如果存在，这种情况就是允许重复请求占用，使用同一个requestNo。
        /// </summary>
        public string RequestNo { get; set; }
        /// <summary>
        /// 消费单号
        /// </summary>
        public string ConsumeNo { get; set; }
        /// <summary>
        /// 消费单ID
        /// </summary>
        public long ConsumeId { get; set; }
        /// <summary>
        /// 核销信息
        /// </summary>
        public List<ConsumeCoupon> Coupons { get; set; }
        /// <summary>
        /// 餐厅当前营业日
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 售卖单号
        /// </summary>
        public string TradeNo { get; set; }
    }

    /// <summary>
    /// 核销优惠券信息
    /// </summary>
    public class ConsumeCoupon
    {
        /// <summary>
        /// 优惠券Id
        /// </summary>
        public long CouponId { get; set; }
        /// <summary>
        /// 本次核销的数量
        /// </summary>
        public int VerifyNum { get; set; }
    }
    /// <summary>
    /// 优惠券时间限制配置
    /// </summary>
    public class CouponTimeConfigVModel : CouponTimeConfig
    {
        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidityPeriodStr
        {
            get
            {
                // Starts empty, so an unmatched ValidityPeriodType returns "". FixedTime with a
                // missing date also returns "".
                string validityPeriodStr = string.Empty;
                switch (ValidityPeriodType)
                {
                    case RMS.BusinessLogicCommon.Enums.Coupon.ValidityPeriodType.None:
                        validityPeriodStr = "永久有效";
                        break;
                    case RMS.BusinessLogicCommon.Enums.Coupon.ValidityPeriodType.FixedTime:
                        // Both dates must be present, otherwise FixedTime yields "" rather than
                        // half a range. The output format of EncodeDateTime is not shown here.
                        if (BeginDate != null && EndDate != null)
                            validityPeriodStr = $"{BeginDate.Value.EncodeDateTime()}~{EndDate.Value.EncodeDateTime()}";
                        break;
                    case RMS.BusinessLogicCommon.Enums.Coupon.ValidityPeriodType.Day:
                        // For example, EffectiveDay 30 gives "赠送后30天内有效".
                        validityPeriodStr = $"赠送后{EffectiveDay}天内有效";
                        break;
                }
                return validityPeriodStr;
            }
        }
        /// <summary>
        /// 周期
        /// </summary>
        public string CycleStr
        {
            get
            {
                // As with ValidityPeriodStr, a Cycle value not matched below leaves the result
                // empty.
                string cycleStr = string.Empty;
                switch (Cycle)
                {
                    case RMS.BusinessLogicCommon.Enums.Member.MemCycleType.Day:
                        cycleStr = "每天可用";
                        break;
                    case RMS.BusinessLogicCommon.Enums.Member.MemCycleType.Week:
                        // WeekDays is joined with "、" through the EncodeListToString extension.
                        cycleStr = $"每周星期{WeekDays.EncodeListToString("、")}可用";
                        break;
                    case RMS.BusinessLogicCommon.Enums.Member.MemCycleType.Month:
                        // For example, MonthDays of 1 and 15 gives "每月1、15号可用".
                        cycleStr = $"每月{string.Join("、", MonthDays)}号可用";
                        break;
                }
                return cycleStr;
            }
        }

        /// <summary>
        /// 时间段
        /// </summary>
        public string TimePeriodStr
        {
            get
            {
                string timePeriodStr = string.Empty;
                // When IsAllDay is true, TimePeriods is never read.
                if (IsAllDay)
                {
                    timePeriodStr = "全天可用";
                }
                else
                {
                    // Each period is padded to two digits with D2 and written as HH:mm~HH:mm, and
                    // periods are joined with commas. For example, 9:0–11:30 and 17:0–21:0 give
                    // "09:00~11:30,17:00~21:00". An empty list gives "".
                    timePeriodStr = string.Join(",", TimePeriods.Select(x => $"{x.BeginHour.ToString("D2")}:{x.BeginMinute.ToString("D2")}~{x.EndHour.ToString("D2")}:{x.EndMinute.ToString("D2")}"));
                }
                return timePeriodStr;
            }
        }

        /// <summary>
        /// 禁用日期
        /// </summary>
        public string DisableDateStr
        {
            get
            {
                string disableDateStr = string.Empty;
                // Three separate ifs run in order and each can overwrite the one before, so the
                // last rule that matches decides the text.
                if (!IsDisableStatutoryHoliday && (DisableDates == null || DisableDates.Count <= 0))
                {
                    disableDateStr = "不限制";
                }
                // This holiday text survives only when there are no explicit disabled dates.
                if (IsDisableStatutoryHoliday)
                {
                    disableDateStr = "节假日禁用";
                }
                // If DisableDates is null, then null > 0 is false and this block is skipped.
                // Explicit ranges take precedence, so the holiday flag together with one range
                // shows only that range.
                if (DisableDates?.Count > 0)
                {
                    disableDateStr = string.Join(",", DisableDates.Select(x => $"{x.BeginTime.EncodeDateTime()}~{x.EndTime.EncodeDateTime()}"));
                }
                return disableDateStr;
            }
        }
    }
}
