/*
 * Keeps member activity data fetched from the cloud in process memory for five minutes. The
 * stored-value activity list sits behind a single async lock, so only one caller refreshes it at a
 * time. Gift card templates are cached per Id in a concurrent dictionary, each with its own fetch
 * time. On a miss or after expiry, both go back to ActivityApi.
 */
using System.Collections.Concurrent;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ResponseModel.Activity;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 会员活动缓存：储值活动列表、礼品卡模板（取自云端，缓存一段时间）
    /// </summary>
    public static class ActivityCache
    {
        /// <summary>
        /// 缓存有效期
        /// </summary>
        private static readonly TimeSpan CacheDuration = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Held across the awaited API call, so callers that arrive during a refresh wait for that
        /// one fetch instead of each calling the API.
        /// </summary>
        private static readonly SemaphoreSlim _activityLocker = new SemaphoreSlim(1, 1);

        private static List<StoredValueActivityResponse> _storedValueActivities;

        private static DateTime _storedValueActivitiesTime = DateTime.MinValue;

        private static readonly ConcurrentDictionary<long, (GiftCardTemplateResponse Template, DateTime Time)> _giftCardTemplates = new ConcurrentDictionary<long, (GiftCardTemplateResponse, DateTime)>();

        /// <summary>
        /// 未结束的储值活动（不限卡等级、卡类型）
        /// </summary>
        public static async Task<List<StoredValueActivityResponse>> GetStoredValueActivityListAsync()
        {
            await _activityLocker.WaitAsync();
            try
            {
                // Refreshes on first use or once more than five minutes have passed. A null API
                // result is stored as an empty list, so an empty result is also kept for the full
                // period.
                if (_storedValueActivities == null || DateTime.Now - _storedValueActivitiesTime > CacheDuration)
                {
                    _storedValueActivities = await new ActivityApi().GetStoredValueActivityList(0, 0) ?? new List<StoredValueActivityResponse>();
                    _storedValueActivitiesTime = DateTime.Now;
                }
                // Returns a copy, so callers can sort or filter without touching the shared list.
                return _storedValueActivities.ToList();
            }
            finally
            {
                _activityLocker.Release();
            }
        }

        /// <summary>
        /// 礼品卡模板；模板Id无效或不存在时返回 null
        /// </summary>
        public static async Task<GiftCardTemplateResponse> GetGiftCardTemplateAsync(long giftCardTemplateId)
        {
            if (giftCardTemplateId <= 0)
            {
                return null;
            }
            // Lookups take no lock. A null template from the API is never stored, so an unknown Id
            // reaches the API on every call, while ids of zero or less never do.
            if (_giftCardTemplates.TryGetValue(giftCardTemplateId, out var cached) && DateTime.Now - cached.Time <= CacheDuration)
            {
                return cached.Template;
            }
            var template = await new ActivityApi().GetGiftCardTemplate(giftCardTemplateId);
            if (template != null)
            {
                _giftCardTemplates[giftCardTemplateId] = (template, DateTime.Now);
            }
            return template;
        }
    }
}
