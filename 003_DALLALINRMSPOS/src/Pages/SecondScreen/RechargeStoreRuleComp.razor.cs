/*
 * Shows the customer on the second screen a one-line prompt that their balance is short, extended
 * with the best recharge reward available for their current member card. On first load, and again
 * whenever the card's level or type changes, it fetches the stored-value recharge rules for that
 * level/type pair. It caches those rules in a static dictionary shared by every instance, then
 * rebuilds the title from the largest cash, points and coupon rewards. LoadActivityData reads
 * lastCardLevelId and lastCardTypeId, so both must be set before each call.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using static DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MarketingActivity.Marketing.StoredValueRewardConfig;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Activity;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class RechargeStoreRuleComp : BaseSecondScreenPage
    {
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Any failure during the first load is swallowed, which leaves the default title and
            // an empty rule list.
            try
            {
                this.lastCardLevelId = this.CurrentShowData?.AmountLogic?.CardInfo?.LevelId ?? 0;
                this.lastCardTypeId = this.CurrentShowData?.AmountLogic?.CardInfo?.CardTypeId ?? 0;
                this.currentRules = await this.LoadActivityData();
                this.RefreshTitle();
            }
            catch
            {

            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            long levelId = this.CurrentShowData?.AmountLogic?.CardInfo?.LevelId ?? 0;
            long cardTypeId = this.CurrentShowData?.AmountLogic?.CardInfo?.CardTypeId ?? 0;
            // Rules are reloaded only when the level or the type differs, so repeated parameter
            // updates for the same card cause no fetch.
            if (levelId != lastCardLevelId || cardTypeId != lastCardTypeId)
            {
                this.lastCardLevelId = levelId;
                this.lastCardTypeId = cardTypeId;
                this.currentRules = await this.LoadActivityData();
                this.RefreshTitle();
                this.StateHasChanged();
            }
        }

        private void RefreshTitle()
        {
            string newTitle = "余额不足，记得充值哟";
            if (!this.currentRules.IsNullOrEmpty())
            {
                // RMS开启充值立减，拿到最大RealGiveAmount配置展示
                List<string> rewards = new List<string>();
                // Each rule contributes the larger of its nominal and real cash gift; rules (50,
                // 0) and (30, 80) yield 80.
                decimal maxGiveAmount = currentRules.Max(g => Math.Max(g.GiveAmount, g.RealGiveAmount));
                if (maxGiveAmount > decimal.Zero)
                {
                    rewards.Add("¥" + maxGiveAmount.ToString("g0"));
                }
                decimal maxGiveScore = currentRules.Max(g => Math.Max(g.GiveScore, g.RealGiveScore));
                if (maxGiveScore > decimal.Zero)
                {
                    rewards.Add("积分" + maxGiveScore.ToString("g0"));
                }
                // A rule's coupon count is the sum of GiveCount over its coupons, and a null
                // coupon list counts as 0.
                int maxGiveCouponCount = currentRules.Max(g => g.GiveCoupons?.Sum(s => s.GiveCount) ?? 0);
                if (maxGiveCouponCount > 0)
                {
                    rewards.Add($"优惠券{maxGiveCouponCount}张");
                }
                if (rewards.Count > 0)
                {
                    // The three maxima may come from different rules, giving a title such as
                    // "余额不足，充值最高赠¥80/积分200/优惠券3张".
                    newTitle = "余额不足，充值最高赠" + string.Join("/", rewards);
                }
            }
            this.title = newTitle;
        }

        /// <summary>
        /// 加载充值送活动数据
        /// </summary>
        public async Task<List<StoredValueRuleFixedTapPosition>> LoadActivityData()
        {
            if (this.CurrentShowData?.AmountLogic == null)
            {
                return new List<StoredValueRuleFixedTapPosition>();
            }
            if (this.CurrentSecondScreenConfig?.OrderingConfigObj?.IsShowStoredDiscount != true)
            {
                return new List<StoredValueRuleFixedTapPosition>();
            }
            // A zero level or type means no usable card info, so no rules are requested.
            if (this.lastCardLevelId == 0 || this.lastCardTypeId == 0)
            {
                return new List<StoredValueRuleFixedTapPosition>();
            }
            // Level 3 with type 7 gives the key "3_7".
            string key = $"{this.lastCardLevelId}_{this.lastCardTypeId}";
            // The dictionary is static and no shown code removes entries, so a hit serves rules
            // cached by any earlier instance.
            if (_rechargeRuleMaps.TryGetValue(key, out var list))
            {
                await this.InvokeAsync(StateHasChanged);
                return list;
            }
            else
            {
                try
                {
                    //这个是最先加载第二屏的页面 所以需要等待 不然有几率充值第一次步是没有数据的 需要在点击一次按钮
                    var response = await this.InvokeInLoadingWithLoadingTimer(async () =>
                     {
                         var activities = AccountService.GetRechargeTapPosition(0, MemberCardType.MemberCard, null,
                             await new ActivityApi().GetStoredValueActivityList((long)this.lastCardLevelId, (long)this.lastCardTypeId));
                         var rules = activities?.OfType<StoredValueRuleFixedTapPosition>().ToList() ?? new List<StoredValueRuleFixedTapPosition>();
                         // Rules are stored only after a successful fetch; a failure is logged and
                         // not cached, so the next call retries.
                         _rechargeRuleMaps[key] = rules;
                         return rules;
                     }, "加载中，请稍候...");
                    return response;
                }
                catch (Exception ex)
                {
                    DALLALIN.RMS.Common.Log.LogUtil.Error("加载充值营销活动失败", ex);
                }
            }
            // Reached only when the fetch threw.
            return new List<StoredValueRuleFixedTapPosition>();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Renders the current title as a single span.
            __builder.OpenElement(0, "span");
            __builder.AddAttribute(1, "b-zitvkgs3hb");
            __builder.AddContent(2, this.title);
            __builder.CloseElement();
            return;
        }
        // 工单送活动数据
        List<StoredValueRuleFixedTapPosition> currentRules = new List<StoredValueRuleFixedTapPosition>();
        /// <summary>
        /// Default shown until rules with a positive reward are loaded.
        /// </summary>
        string title = "余额不足，记得充值哟";
        //key cardLevel+cardType
        static Dictionary<string, List<StoredValueRuleFixedTapPosition>> _rechargeRuleMaps = new Dictionary<string, List<StoredValueRuleFixedTapPosition>>();

        /// <summary>
        /// The level used both for the cache key and for change detection in OnParametersSetAsync;
        /// 0 means no card.
        /// </summary>
        private long lastCardLevelId;
        private long lastCardTypeId;
    }
}
