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
        /// 读取未结束的营销活动（mem_promotion_activity 与其商品映射），按活动类型组成活动模型；门店范围在活动可用判断中检查
        /// </summary>
        internal static async Task<List<PromoBaseVModel>> LoadPromoActivitiesAsync(ISqlSugarClient db)
        {
            var today = RMSDateTime.Now.Date;
            var activities = await db.Queryable<MemPromotionActivityInfo>()
                .Where(t => t.StatusCode == 0 && t.EndDate >= today)
                .ToListAsync();
            if (activities.Count == 0)
            {
                return new List<PromoBaseVModel>();
            }
            var activityIds = activities.Select(t => t.ActivityId).Distinct().ToList();
            var dishMaps = await db.Queryable<MemPromotionActivityDishMapInfo>()
                .Where(t => activityIds.Contains(t.ActivityId))
                .ToListAsync();
            return activities.Select(t => (PromoBaseVModel)PromoBaseActivityDataVModel.Create(t, dishMaps)).ToList();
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
            var consumption = await db.Queryable<PosConsumptionInfo>().InSingleAsync(consumptionId);
            if (consumption == null)
                throw new MessageException("订单不存在");

            var extra = consumption.BusinessExtra.IsNullOrWhiteSpace() ? new JObject() : JObject.Parse(consumption.BusinessExtra);
            if (extra.Value<bool?>("HasMemberChecked") == true)
                return;

            extra["HasMemberChecked"] = true;
            var extraJson = extra.ToString(Formatting.None);
            await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.BusinessExtra == extraJson).Where(t => t.Id == consumptionId).ExecuteCommandAsync();
        }

        #endregion
    }
}
