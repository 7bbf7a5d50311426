/*
 * Wraps one private MemoryCache per instance, so entries are seen only through the same instance.
 * Keys are built by appending a business key to a GlobalCacheKeys prefix. Set and Remove silently
 * ignore null or empty keys, and Dispose releases the cache, after which calls on it throw
 * ObjectDisposedException.
 */
using Microsoft.Extensions.Caching.Memory;

namespace DALLALIN.RMS.Common.Helpers
{
    /// <summary>
    /// 进程内缓存服务（基于 MemoryCache）
    /// </summary>
    public class MemoryCacheService : IDisposable
    {
        #region 缓存键

        /// <summary>
        /// 全局缓存键前缀（后接客单等业务键）
        /// </summary>
        public static class GlobalCacheKeys
        {
            /// <summary>
            /// 客单的库存模板明细
            /// </summary>
            public const string StockTemlpateDetail = "StockTemlpateDetail_";

            /// <summary>
            /// 客单使用的次卡卡包（寄存）明细
            /// </summary>
            public const string DepositTemlpateDetail = "DepositTemlpateDetail_";
        }

        #endregion

        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// 写入缓存；expiration 为空时不过期（直到 Remove 或进程结束）
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="expiration">从现在起的有效期</param>
        public void Set<T>(string key, T value, TimeSpan? expiration = null)
        {
            // A null or empty key is dropped without error, so nothing is stored and later lookups
            // miss.
            if (string.IsNullOrEmpty(key)) return;
            // The expiration is relative to now: TimeSpan.FromMinutes(5) drops the entry five
            // minutes after this call; without it, the entry has no time limit.
            if (expiration.HasValue) _cache.Set(key, value, expiration.Value);
            else _cache.Set(key, value);
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        public void Remove(string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            _cache.Remove(key);
        }

        public void Dispose() => _cache.Dispose();
    }
}
