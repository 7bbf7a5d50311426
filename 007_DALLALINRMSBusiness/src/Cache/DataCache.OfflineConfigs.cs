/*
 * Lists which offline configurations the store has saved. Each PosLocalConfigType maps to its
 * system_config key, and the raw JSON is returned for every key that has a stored value.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;

namespace DALLALIN.RMS.Business
{
    public partial class DataCache
    {
        #region 门店离线配置

        /// <summary>
        /// 各离线配置在 system_config 表中的键
        /// </summary>
        private static readonly Dictionary<PosLocalConfigType, string> OfflineShopConfigKeys = new Dictionary<PosLocalConfigType, string>
        {
            [PosLocalConfigType.PosLocalConfig] = PosGlobalConfigKey,
        };

        /// <summary>
        /// 门店离线配置（配置名与 system_config 中保存的 JSON），没有保存的配置不在列表中
        /// </summary>
        public List<OfflineShopConfigVModel> OfflineShopConfigs => GetCache(nameof(OfflineShopConfigs), db =>
        {
            // Reads all mapped keys in one query. The entry is tied to SystemConfigInfo, so it is
            // rebuilt together with the configs read through GetJsonConfig.
            var keys = OfflineShopConfigKeys.Values.ToList();
            var rows = db.Queryable<SystemConfigInfo>().Where(t => keys.Contains(t.Key)).ToList();
            // Output follows the order of the dictionary's entries. A key with no row, or with a
            // blank value, is left out rather than returned empty.
            return OfflineShopConfigKeys
                .Select(pair => new { pair.Key, Row = rows.FirstOrDefault(r => r.Key == pair.Value) })
                .Where(t => t.Row != null && !t.Row.Value.IsNullOrWhiteSpace())
                .Select(t => new OfflineShopConfigVModel { ConfigName = t.Key, ConfigJson = t.Row.Value })
                .ToList();
        }, typeof(SystemConfigInfo));

        #endregion
    }
}
