/*
 * Queries the cloud activity area for stored-value activities through BaseApi.PostAsync, which
 * signs each request and throws MessageException on a failing status. Both list calls replace
 * missing or null data with an empty list, so callers can enumerate the result without null
 * checks.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.Models.ResponseModel.Activity;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 会员活动接口（云端）：储值活动
    /// </summary>
    public partial class ActivityApi : BaseApi
    {
        /// <summary>
        /// First path segment for every ActivityApi method, including GetGiftCardTemplate.
        /// </summary>
        private const string Area = "activity";

        /// <summary>
        /// 某类储值活动（充值活动 / 礼品卡活动）中未结束的活动
        /// </summary>
        public async Task<List<StoredValueActivityResponse>> GetStoredValueActivities(MemberActivityType activityType)
        {
            // The enum is sent as its integer value under the key activityType.
            return await PostAsync<List<StoredValueActivityResponse>>($"{Area}/GetStoredValueActivities", new { activityType = (int)activityType }) ?? new List<StoredValueActivityResponse>();
        }

        /// <summary>
        /// 适用于某会员卡等级/卡类型（传 0 表示不限）的未结束储值活动
        /// </summary>
        public async Task<List<StoredValueActivityResponse>> GetStoredValueActivityList(long cardLevelId, long cardTypeId)
        {
            // A value of 0 is still sent, because only null members are dropped from the body.
            return await PostAsync<List<StoredValueActivityResponse>>($"{Area}/GetStoredValueActivityList", new { cardLevelId, cardTypeId }) ?? new List<StoredValueActivityResponse>();
        }
    }
}
