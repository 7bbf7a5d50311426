/*
 * Builds the list of recharge tiers offered for a card. Gift cards take face values from their
 * gift card template; other cards take the fixed tiers of stored-value activities running right
 * now. Both paths return the tiers sorted by StoredAmount, smallest first.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ResponseModel.Activity;

using static DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing.StoredValueRewardConfig;

namespace DALLALIN.RMS.Business.Services
{
    public partial class AccountService
    {
        #region 充值档位

        /// <summary>
        /// 卡的充值档位：礼品卡取礼品卡模板的面值档位；其它卡取当前有效的储值活动的档位（档位带上所属活动）。
        /// 按充值金额从小到大
        /// </summary>
        /// <param name="memberId">会员Id（礼品卡未绑定会员时为 0）</param>
        /// <param name="cardType">卡类型</param>
        /// <param name="giftCardTemplate">礼品卡模板（非礼品卡或没有模板时为 null）</param>
        /// <param name="activities">储值活动</param>
        public static List<StoredValueRuleFixedTapPosition> GetRechargeTapPosition(long memberId, MemberCardType cardType, GiftCardTemplateResponse giftCardTemplate, List<StoredValueActivityResponse> activities)
        {
            var result = new List<StoredValueRuleFixedTapPosition>();
            // A gift card without a template falls through to the activity path below.
            if (cardType == MemberCardType.GiftCard && giftCardTemplate != null)
            {
                var giveConfig = giftCardTemplate.GiveConfigModel;
                // Every tier from the template gets the same type: RatioTap when the give type is
                // GiveRatio, and PhysicalTap otherwise, including when GiveConfigModel is null.
                var tapType = giveConfig?.GiveType == GiftCardGiveType.GiveRatio ? StoredValueRuleTapPositionType.RatioTap : StoredValueRuleTapPositionType.PhysicalTap;
                foreach (var faceValue in giveConfig?.FaceValues ?? new())
                {
                    result.Add(new StoredValueRuleFixedTapPosition
                    {
                        TapPositionId = faceValue.GearPositionId,
                        TapPositionType = tapType,
                        StoredAmount = faceValue.SelfAmount,
                        GiveAmount = faceValue.GiveAmount
                    });
                }
                return result.OrderBy(t => t.StoredAmount).ToList();
            }

            var now = RMSDateTime.Now;
            foreach (var activity in activities ?? new List<StoredValueActivityResponse>())
            {
                // Activities not yet begun or already ended are skipped. Both bounds are
                // inclusive, so an activity that ends exactly now still counts.
                if (activity.BeginDate > now || activity.EndDate < now)
                {
                    continue;
                }
                var rewardConfig = activity.RewardConfigModel;
                foreach (var tap in rewardConfig.FixedTapPositions ?? new List<StoredValueRuleFixedTapPosition>())
                {
                    // Each tier object from the activity config is tagged with its ActivityId and
                    // added as it is, not copied.
                    tap.ActivityId = activity.ActivityId;
                    // A tier without its own type inherits the activity-wide TapPositionType.
                    if (tap.TapPositionType == default)
                    {
                        tap.TapPositionType = rewardConfig.TapPositionType;
                    }
                    result.Add(tap);
                }
            }
            return result.OrderBy(t => t.StoredAmount).ToList();
        }

        #endregion
    }
}
