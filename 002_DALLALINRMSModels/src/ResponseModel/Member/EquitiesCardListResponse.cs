/*
 * Presents an equities card for a list view. It keeps the card's scope, reward, score and sale
 * settings as raw JSON strings. Each matching Model property deserializes its string into a typed
 * config on every read, and returns a default-constructed config when the string is null or
 * whitespace. The display properties build their text from those configs: IsSoldOut and SoldDesc
 * use the scope config and RemainSaleNum, and the three rule properties use the reward config,
 * which they re-parse on each access.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using System.Text;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 权益卡列表
    /// </summary>
    public class EquitiesCardListResponse
    {
        /// <summary>
        /// 权益卡权益卡Id
        /// </summary>
        public long EquitiesCardId { get; set; }

        /// <summary>
        /// 权益卡品牌Id
        /// </summary>
        public long BrandId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string EquitiesName { get; set; }

        /// <summary>
        /// 封面
        /// </summary>
        public string CoverImg { get; set; }
        /// <summary>
        /// 剩余销售数
        /// </summary>
        public int RemainSaleNum { get; set; }
        /// <summary>
        /// 是否售完(显示无库存)
        /// </summary>
        public Boolean IsSoldOut
        {
            get
            {
                // Stock only matters when the scope config limits sales. In that case a
                // RemainSaleNum of 0 or below counts as sold out and 3 does not. Without the limit
                // the result is false whatever RemainSaleNum holds.
                return ScopeConfigModel.IsLimitSaleNum ? (this.RemainSaleNum > 0 ? false : true) : false;
            }
        }
        /// <summary>
        /// 售完文案
        /// </summary>
        public String SoldDesc
        {
            get
            {
                // Depends on IsSoldOut, so it also deserializes ScopeConfig. With no sale limit
                // and RemainSaleNum 0, this still shows the remaining-count text with 0.
                return this.IsSoldOut ? "已售罄" : $"剩余{this.RemainSaleNum}份";
            }
        }
        /// <summary>
        /// 使用范围bizjson
        /// </summary>
        public string ScopeConfig { get; set; }

        public MemEquitiesCardScopeConfig ScopeConfigModel
        {
            get
            {
                // Blank input gives an empty config instead of being passed to the deserializer,
                // so the callers' null-conditional chains see a real object.
                if (string.IsNullOrWhiteSpace(ScopeConfig))
                    return new MemEquitiesCardScopeConfig();
                return JsonConvert.DeserializeObject<MemEquitiesCardScopeConfig>(ScopeConfig);
            }
        }

        /// <summary>
        /// 赠送方案bizjson
        /// </summary>
        public string RewardConfig { get; set; }

        public MemEquitiesCardRewardConfig RewardConfigModel
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RewardConfig))
                    return new MemEquitiesCardRewardConfig();
                return JsonConvert.DeserializeObject<MemEquitiesCardRewardConfig>(RewardConfig);
            }
        }
        /// <summary>
        /// 赠送方案文案渲染
        /// </summary>
        public String RewardConfigRule
        {
            get
            {
                var sb = new StringBuilder();
                // Comparing with true makes a null model, a null OpenCard or a false flag all skip
                // this clause.
                if (this.RewardConfigModel?.OpenCard?.IsGiveScore == true)
                {
                    sb.Append($"开卡赠送积分{this.RewardConfigModel.OpenCard.GiveScore}");
                }
                if (this.RewardConfigModel?.OpenCard?.IsGiveCoupon == true)
                {
                    // The separator goes in only when an earlier clause already wrote text, so the
                    // result never starts with a comma.
                    if (sb.Length > 0) sb.Append(",");
                    // Adds up GiveCount over every configured coupon entry; for example, entries
                    // with counts 2 and 3 render as 5 coupons.
                    sb.Append($"开卡赠送{this.RewardConfigModel.OpenCard.GiveCoupons.Sum(e => e.GiveCount)}张券");
                }
                if (this.RewardConfigModel?.Periodicity?.IsPeriodicityReward == true)
                {
                    if (sb.Length > 0) sb.Append(",");
                    sb.Append($"周期好礼");
                }

                // Returns an empty string when none of the three rewards is enabled.
                return sb.ToString();
            }
        }
        /// <summary>
        /// 开卡赠送方案文案渲染
        /// </summary>
        public String OpenCardGiveCouponRule
        {
            get
            {
                var desc = string.Empty;
                if (this.RewardConfigModel?.OpenCard?.IsGiveCoupon == true)
                {
                    // One-time giving returns its fixed text straight away, so Cycle, GiveTime and
                    // the day lists are ignored.
                    if (this.RewardConfigModel.OpenCard.GiveType == BusinessLogicCommon.Enums.Coupon.CouponGiveType.OneTime)
                    {
                        return "一次性发放";
                    }
                    // A Cycle other than Day, Week or Month leaves desc empty.
                    switch (this.RewardConfigModel.OpenCard.Cycle)
                    {
                        case MemCycleType.Day:
                            desc = $"每天{this.RewardConfigModel.OpenCard.GiveTime}发放";
                            break;
                        case MemCycleType.Week:
                            // Week days are joined with the enumeration comma, and GiveTime
                            // follows them directly.
                            desc = $"每周星期{this.RewardConfigModel.OpenCard.WeekDays.Join("、")}{this.RewardConfigModel.OpenCard.GiveTime}发放";
                            break;
                        case MemCycleType.Month:
                            // Month days are joined the same way, with the day suffix written
                            // after the list.
                            desc = $"每月{string.Join("、", this.RewardConfigModel.OpenCard.MonthDays)}号{this.RewardConfigModel.OpenCard.GiveTime}发放";
                            break;
                    }
                }
                // Empty when the opening-card coupon reward is disabled or no cycle case matched.
                return desc;
            }
        }
        /// <summary>
        /// 周期赠送方案文案渲染
        /// </summary>
        public String PeriodicityGiveCouponRule
        {
            get
            {
                var desc = string.Empty;
                // Same null-tolerant check as RewardConfigRule uses for the periodic reward.
                if (this.RewardConfigModel?.Periodicity?.IsPeriodicityReward == true)
                {
                    switch (this.RewardConfigModel.Periodicity.Cycle)
                    {
                        case MemCycleType.Day:
                            desc = $"每天{this.RewardConfigModel.Periodicity.GiveTime}发放";
                            break;
                        case MemCycleType.Week:
                            desc = $"每周星期{this.RewardConfigModel.Periodicity.WeekDays.Join("、")}{this.RewardConfigModel.Periodicity.GiveTime}发放";
                            break;
                        case MemCycleType.Month:
                            desc = $"每月{string.Join("、", this.RewardConfigModel.Periodicity.MonthDays)}号{this.RewardConfigModel.Periodicity.GiveTime}发放";
                            break;
                    }
                    // The total count of periods is appended even when no cycle case matched; in
                    // that case the text begins with the comma.
                    desc += $",发放总次数{this.RewardConfigModel.Periodicity.PeriodsNum}";
                }

                return desc;
            }
        }
        /// <summary>
        /// 积分规则bizjson
        /// </summary>
        public string ScoreConfig { get; set; }
        public MemEquitiesCardScoreConfig ScoreConfigModel
        {
            get
            {
                // Blank score JSON falls back to a default config, as with the other config
                // strings.
                if (string.IsNullOrWhiteSpace(ScoreConfig))
                    return new MemEquitiesCardScoreConfig();
                return JsonConvert.DeserializeObject<MemEquitiesCardScoreConfig>(ScoreConfig);
            }
        }

        /// <summary>
        /// 销售方案bizjson
        /// </summary>
        public string SaleConfig { get; set; }

        public MemEquitiesCardSaleConfig SaleConfigModel
        {
            get
            {
                // Blank sale JSON falls back to a default config. Nothing in this class reads
                // SaleConfigModel; it is exposed only as a property.
                if (string.IsNullOrWhiteSpace(SaleConfig))
                    return new MemEquitiesCardSaleConfig();
                return JsonConvert.DeserializeObject<MemEquitiesCardSaleConfig>(SaleConfig);
            }
        }
        /// <summary>
        /// 活动总数量
        /// </summary>
        public int ActivityCount { get; set; }

        /// <summary>
        /// 是否线上续费
        /// </summary>
        public bool IsOnlineRenew { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
