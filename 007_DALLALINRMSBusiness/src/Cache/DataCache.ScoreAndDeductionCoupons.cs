/*
 * Adds member-related lookups. The first is a card level's score cash-offset rule, read from the
 * cached CardLevels. The second is the deduction coupon list, cached from MemDeductionCouponInfo,
 * with each coupon's use-rule description extracted from its basic-config JSON.
 */
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.DeductionCoupon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.Business
{
    public partial class DataCache
    {
        #region 积分抵现规则

        /// <summary>
        /// 会员等级的积分抵现规则（等级积分配置中的 CashOffset），等级不存在或未配置时为 null
        /// </summary>
        /// <param name="levelId">会员等级Id</param>
        public CardLevelScoreCashOffsetConfig GetScoreUseRuleByLevelId(long levelId)
        {
            // A missing level, missing ScoreConfigVm or missing CashOffset all give null, so
            // callers must handle null.
            return CardLevels.Find(t => t.CardLevelId == levelId)?.ScoreConfigVm?.CashOffset;
        }

        #endregion

        #region 抵扣券

        /// <summary>
        /// 基础配置中使用规则说明的字段名
        /// </summary>
        private const string UseRuleDescriptionKey = "UseRuleDescription";

        /// <summary>
        /// 正常状态的抵扣券（菜品券、代金券），含使用规则说明；调用方按券状态与有效期筛选
        /// </summary>
        public List<DeductionCouponVModel> GetDeductionCoupons()
        {
            return GetCache(nameof(GetDeductionCoupons), db =>
            {
                var list = db.Queryable<MemDeductionCouponInfo>().Where(t => t.StatusCode == StatusNormal).ToList();
                return list.Select(t =>
                {
                    // The entity is converted by a JSON round trip: properties are matched by
                    // name, and entity fields with no counterpart in the view model are ignored.
                    var item = JsonConvert.DeserializeObject<DeductionCouponVModel>(JsonConvert.SerializeObject(t));
                    item.UseRuleDescription = GetUseRuleDescription(t.BasicConfig);
                    return item;
                }).ToList();
            }, typeof(MemDeductionCouponInfo));
        }

        /// <summary>
        /// 从基础配置JSON取使用规则说明，没有时为空串
        /// </summary>
        private static string GetUseRuleDescription(string basicConfig)
        {
            if (basicConfig.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }
            try
            {
                // The key lookup ignores case, so "useRuleDescription" also matches. Invalid JSON,
                // or JSON that is not an object, yields an empty string instead of breaking the
                // whole coupon list.
                var config = JObject.Parse(basicConfig);
                return config.GetValue(UseRuleDescriptionKey, StringComparison.OrdinalIgnoreCase)?.ToString() ?? string.Empty;
            }
            catch (JsonException)
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
