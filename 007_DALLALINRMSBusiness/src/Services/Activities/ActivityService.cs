/*
 * Fetches the stored-value activities for a card level from the cloud through ActivityApi and
 * returns them ordered by BeginDate, earliest first.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ResponseModel.Activity;

namespace DALLALIN.RMS.Business.Services.Activities
{
    /// <summary>
    /// 会员活动：储值（充值）活动
    /// </summary>
    public static class ActivityService
    {
        /// <summary>
        /// 适用于某会员卡等级（0 表示不限等级）的未结束储值活动，按活动开始时间排序
        /// </summary>
        public static async Task<List<StoredValueActivityResponse>> GetStoredValueActivityResponseListAsync(long cardLevelId)
        {
            var list = await new ActivityApi().GetStoredValueActivityList(cardLevelId, 0);
            // Activities with the same BeginDate keep the order the API returned them in, because
            // OrderBy is stable.
            return list.OrderBy(x => x.BeginDate).ToList();
        }
    }
}
