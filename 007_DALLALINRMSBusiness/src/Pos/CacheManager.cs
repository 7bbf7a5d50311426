/*
 * Returns cached data by element type: a fixed table maps each supported type to a loader, and
 * GetCacheData runs the loader for T and returns its items as a typed list. Only the local POS
 * config for this machine's device serial number is registered.
 */
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 按数据类型取缓存数据：每种类型对应一个取数方法，数据本身由 DataCache 缓存（数据变化时由 DataCache 失效）
    /// </summary>
    public static class CacheManager
    {
        /// <summary>
        /// 各类型缓存数据的取数方法
        /// </summary>
        private static readonly Dictionary<Type, Func<IEnumerable<object>>> _loaders = new Dictionary<Type, Func<IEnumerable<object>>>
        {
            // 本机终端的本地POS配置（按设备序列号）
            [typeof(PosLocalConfigVModel)] = () => new object[] { DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()) },
        };

        /// <summary>
        /// 取某类型的缓存数据
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        public static List<T> GetCacheData<T>()
        {
            // Lookup uses the exact type, so a base class or interface of a registered type is not
            // found and throws.
            if (!_loaders.TryGetValue(typeof(T), out var loader))
            {
                throw new NotSupportedException($"没有 {typeof(T).Name} 类型的缓存数据");
            }
            // OfType drops null items as well as items of other types, so a loader yielding one
            // null (no local config found) gives an empty list rather than a list holding null.
            return loader().OfType<T>().ToList();
        }
    }
}
