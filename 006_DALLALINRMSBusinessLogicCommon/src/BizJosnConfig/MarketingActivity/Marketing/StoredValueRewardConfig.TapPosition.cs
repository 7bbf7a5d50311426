/*
 * Describes one stored-value tier: the amount a member tops up and what they get back in cash,
 * points and coupons. RealGiveAmount and RealGiveScore choose between the stored figure and a
 * percentage of StoredAmount, based on IsPercentTap. RewardStr builds its text from those computed
 * values. For example, a percent tier with StoredAmount 200 and GiveAmount 5 gives 200 * 5 / 100 =
 * 10.00, which displays as "送10元". A tier whose type is PhysicalTap or the enum default uses
 * GiveAmount and GiveScore exactly as stored.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing;

public partial class StoredValueRewardConfig
{
    /// <summary>
    /// 储值档位（充值金额与赠送内容）
    /// </summary>
    public class StoredValueRuleFixedTapPosition
    {
        /// <summary>
        /// 所属储值活动Id（自定义充值为 0）
        /// </summary>
        public long ActivityId { get; set; }

        /// <summary>
        /// 档位Id
        /// </summary>
        public long TapPositionId { get; set; }

        /// <summary>
        /// 档位类型：固定档位赠送固定金额/积分，比例档位、每满百、返利按充值金额的百分比赠送
        /// </summary>
        public StoredValueRuleTapPositionType TapPositionType { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal StoredAmount { get; set; }

        /// <summary>
        /// 赠送金额（固定档位为金额，其它档位为百分比）
        /// </summary>
        public decimal GiveAmount { get; set; }

        /// <summary>
        /// 赠送积分（固定档位为积分，其它档位为百分比）
        /// </summary>
        public decimal GiveScore { get; set; }

        /// <summary>
        /// 按充值金额算出的实际赠送金额
        /// </summary>
        public decimal RealGiveAmount => IsPercentTap ? Math.Round(StoredAmount * GiveAmount / 100, 2) : GiveAmount;

        /// <summary>
        /// 按充值金额算出的实际赠送积分
        /// </summary>
        public decimal RealGiveScore => IsPercentTap ? Math.Round(StoredAmount * GiveScore / 100, 2) : GiveScore;

        /// <summary>
        /// 赠送的优惠券
        /// </summary>
        public List<GiveCouponConfig> GiveCoupons { get; set; } = new List<GiveCouponConfig>();

        /// <summary>
        /// 赠送内容描述，如：送50元 送100积分 送2张券
        /// </summary>
        public string RewardStr
        {
            // The text is rebuilt on every read from the current property values, so nothing is
            // cached.
            get
            {
                var rewards = new List<string>();
                // Uses the computed amount, so percent tiers show the real cash value; zero or
                // negative gifts are left out.
                if (RealGiveAmount > 0)
                {
                    // The "0.##" format drops trailing zeros: 10.00 prints as 10 and 12.50 as
                    // 12.5.
                    rewards.Add($"送{RealGiveAmount:0.##}元");
                }
                if (RealGiveScore > 0)
                {
                    rewards.Add($"送{RealGiveScore:0.##}积分");
                }
                // A null coupon list counts as zero; entries with GiveCount 1 and 2 produce
                // "送3张券".
                var couponCount = GiveCoupons?.Sum(t => t.GiveCount) ?? 0;
                if (couponCount > 0)
                {
                    rewards.Add($"送{couponCount}张券");
                }
                // Parts are joined with single spaces; a tier that gives nothing yields an empty
                // string.
                return string.Join(" ", rewards);
            }
        }

        /// <summary>
        /// 是否按百分比赠送的档位
        /// </summary>
        private bool IsPercentTap => TapPositionType != StoredValueRuleTapPositionType.PhysicalTap && TapPositionType != default;
    }
}
