/*
 * Loads unfinished promotion activities through a short process-wide cache, tags dishes with the
 * activities that apply to them, and records that a member check has happened on a consumption.
 * LoadPromoActivitiesAsync keeps the raw activity rows and dish mappings in static fields guarded
 * by one lock. It reloads both from the database once the cached copy is older than
 * PromoActivityCacheSeconds, and builds new activity models from them on every call.
 * CalcDishesPromoInfo reads the models already held in OrderLogic.TotalPromoActivites, not the
 * database. SetHasMemberChecked changes one flag in the consumption's BusinessExtra JSON.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    public partial class ConsumptionService
    {
        #region 营销活动

        /// <summary>
        /// 营销活动读取后的缓存时间（秒）：一次刷新桌台要读取多张消费单，活动只读一次
        /// </summary>
        private const int PromoActivityCacheSeconds = 30;

        /// <summary>
        /// One lock guards all three cache fields together, so a reader never sees activities from
        /// one load paired with dish maps from another.
        /// </summary>
        private static readonly object _promoActivityLock = new object();
        private static List<MemPromotionActivityInfo> _promoActivities;
        private static List<MemPromotionActivityDishMapInfo> _promoActivityDishMaps;
        private static DateTime _promoActivityLoadTime;

        /// <summary>
        /// 读取未结束的营销活动（mem_promotion_activity 与其商品映射），按活动类型组成活动模型；门店范围在活动可用判断中检查。
        /// 活动数据缓存 PromoActivityCacheSeconds 秒
        /// </summary>
        internal static async Task<List<PromoBaseVModel>> LoadPromoActivitiesAsync(ISqlSugarClient db)
        {
            List<MemPromotionActivityInfo> activities;
            List<MemPromotionActivityDishMapInfo> dishMaps;
            // The lock is held only while reading the fields. The queries run outside it, since C#
            // does not allow await inside a lock block.
            lock (_promoActivityLock)
            {
                activities = _promoActivities;
                dishMaps = _promoActivityDishMaps;
                // When the cache is more than 30 seconds old it counts as empty and is reloaded.
                // Callers that arrive at the same moment may each reload, and the last one to
                // finish is kept.
                if (activities != null && (DateTime.Now - _promoActivityLoadTime).TotalSeconds > PromoActivityCacheSeconds)
                {
                    activities = null;
                }
            }
            if (activities == null)
            {
                var today = RMSDateTime.Now.Date;
                // Only active rows that have not yet ended are loaded. Start times, time windows
                // and shop scope are checked later per activity.
                activities = await db.Queryable<MemPromotionActivityInfo>()
                    .Where(t => t.StatusCode == 1 && t.EndDate >= today)
                    .ToListAsync();
                var activityIds = activities.Select(t => t.ActivityId).Distinct().ToList();
                // With no activities the mapping query is skipped and an empty list is used.
                dishMaps = activityIds.Count == 0
                    ? new List<MemPromotionActivityDishMapInfo>()
                    : await db.Queryable<MemPromotionActivityDishMapInfo>().Where(t => activityIds.Contains(t.ActivityId)).ToListAsync();
                lock (_promoActivityLock)
                {
                    _promoActivities = activities;
                    _promoActivityDishMaps = dishMaps;
                    _promoActivityLoadTime = DateTime.Now;
                }
            }
            // New model objects are built from the cached lists on each call.
            return activities.Select(t => (PromoBaseVModel)PromoBaseActivityDataVModel.Create(t, dishMaps)).ToList();
        }

        /// <summary>
        /// 计算点菜列表中各菜品参与的营销活动（活动标签与“活动”分类）：当前可用的（活动时间、门店范围）非权益卡活动中，
        /// 指定了该菜品或其分类的活动，或全部商品且未排除该菜品的活动
        /// </summary>
        public void CalcDishesPromoInfo(List<DishPriceModel> dishes)
        {
            if (dishes == null)
            {
                return;
            }
            var now = RMSDateTime.Now;
            // An org id of 0 switches off the shop-scope check below.
            var orgId = OrderLogic?.Consumption?.OrgId ?? 0;
            // Equity-card activities (EquitiesCardId above 0) are excluded, as are activities
            // outside their time window or shop scope.
            var activities = (OrderLogic?.TotalPromoActivites ?? new List<PromoBaseVModel>())
                .OfType<PromoBaseActivityDataVModel>()
                .Where(t => t.EquitiesCardId <= 0 && t.IsInTime(now) && (orgId == 0 || t.ScopeConfig == null || t.ScopeConfig.IsShopInScope(orgId)))
                .ToList();
            foreach (var dish in dishes)
            {
                if (dish?.Dish == null)
                {
                    continue;
                }
                // A dish's previous PromoActivites list is replaced, and it becomes empty when no
                // activity applies.
                dish.PromoActivites = activities
                    .Where(activity =>
                    {
                        bool mapped = (activity.DishConfigs ?? new List<MemPromotionActivityDishMapInfo>()).Any(m =>
                            (m.DataType == (int)DataType.Dish && m.DataId == dish.Dish.DishId)
                            || (m.DataType == (int)DataType.Category && m.DataId == dish.Dish.DishTypeId));
                        var isAllDish = (activity.ScopeConfig?.IsAllDish ?? false) || (activity.RewardConfig?.IsAllDish ?? false);
                        // An all-dish activity applies to every dish except the mapped ones. Any
                        // other activity applies only to dishes mapped by dish id or by category.
                        // For example, an all-dish activity that maps dish X skips X.
                        return isAllDish ? !mapped : mapped;
                    })
                    .Select(activity => new DishPromoActivityVModel
                    {
                        Id = activity.Id,
                        Name = activity.Name,
                        PromoCode = activity.PromoCode
                    })
                    .ToList();
            }
        }
        #endregion

        #region 会员

        /// <summary>
        /// 记下会员已在前台校验（选用会员服务）：消费单业务扩展信息 HasMemberChecked 置为 true，已记下时不再写
        /// </summary>
        public async Task SetHasMemberChecked()
        {
            long consumptionId = OrderLogic?.Consumption?.Id ?? 0;
            if (consumptionId <= 0)
                throw new MessageException("订单不存在");

            var db = Db;
            // The consumption is read fresh from the database, so the keys already stored in its
            // BusinessExtra are kept when it is rewritten.
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null)
                throw new MessageException("订单不存在");

            // A blank value starts a new JSON object; JObject.Parse throws on text that is not
            // valid JSON.
            var extra = consumption.BusinessExtra.IsNullOrWhiteSpace() ? new JObject() : JObject.Parse(consumption.BusinessExtra);
            // A flag that is already true causes an early return, so calling again writes nothing.
            if (extra.Value<bool?>("HasMemberChecked") == true)
                return;

            extra["HasMemberChecked"] = true;
            var extraJson = extra.ToString(Formatting.None);
            // Only the BusinessExtra column is written; OrderLogic's in-memory consumption is not
            // changed.
            await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.BusinessExtra == extraJson).Where(t => t.Id == consumptionId).ExecuteCommandAsync();
        }

        #endregion
    }
}
