/*
 * Keeps the shop's registration settings and the local application settings in one process-wide
 * singleton. Shop values come from system_config rows, which are loaded once into a key-to-row
 * dictionary under a lock, and every typed property reads through GetValue. Writes go through
 * SetValues, which upserts the rows and then calls Reset so the next read reloads them.
 * Application settings are read lazily from a JSON file next to the program and stay cached until
 * Reset. One lock guards both caches.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Infrastructure
{
    /// <summary>
    /// 门店配置：门店注册信息等保存在数据库的系统配置表（system_config，键值对）中，首次访问时读取并缓存，Reset 后重新读取；
    /// 云端地址等应用配置（AppConfig）保存在程序目录 settings/appconfig.json。
    /// </summary>
    public class ShopConfig
    {
        #region 配置键

        /// <summary>
        /// These constants are the values stored in the Key column of system_config.
        /// </summary>
        public const string KeyShopCode = "ShopCode";
        public const string KeyShopName = "ShopName";
        public const string KeyShopKey = "ShopKey";
        public const string KeyOrgId = "OrgId";
        public const string KeyBrandId = "BrandId";
        public const string KeyFoodCourtId = "FoodCourtId";
        public const string KeyMerchantCode = "MerchantCode";
        public const string KeyBaseDataInitialized = "BaseDataInitialized";

        #endregion

        /// <summary>
        /// Lazy builds the single instance only once, even under concurrent first access, and the
        /// private constructor stops any other instance from being created.
        /// </summary>
        private static readonly Lazy<ShopConfig> _instance = new Lazy<ShopConfig>(() => new ShopConfig());

        /// <summary>
        /// 单例
        /// </summary>
        public static ShopConfig Instance => _instance.Value;

        /// <summary>
        /// This one lock serialises loading the configuration map, loading the app settings, and
        /// Reset.
        /// </summary>
        private readonly object _locker = new object();
        private Dictionary<string, SystemConfigInfo> _configMaps;
        private LocalAppConfigVModel _appConfig;

        private ShopConfig()
        {
        }

        #region 应用配置

        /// <summary>
        /// 应用配置文件（settings/appconfig.json）
        /// </summary>
        public static string AppConfigFilePath => Path.Combine(AppContext.BaseDirectory, "settings", "appconfig.json");

        /// <summary>
        /// 应用配置（云端接口地址、MQTT 服务器），读取 settings/appconfig.json；文件不存在或无法解析时为 null
        /// </summary>
        public LocalAppConfigVModel AppConfig
        {
            get
            {
                // This is the fast path that skips the lock; the check is repeated inside the lock
                // because another thread may have finished loading in the meantime.
                if (_appConfig != null) return _appConfig;
                lock (_locker)
                {
                    if (_appConfig != null) return _appConfig;
                    try
                    {
                        // When the file is missing or cannot be parsed, _appConfig stays null, so
                        // every later access tries to read the file again.
                        if (File.Exists(AppConfigFilePath))
                        {
                            _appConfig = JsonConvert.DeserializeObject<LocalAppConfigVModel>(File.ReadAllText(AppConfigFilePath));
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is only logged, and callers receive null.
                        LogUtil.Error("读取应用配置失败", ex);
                    }
                    return _appConfig;
                }
            }
        }

        #endregion

        #region 门店配置

        /// <summary>
        /// 系统配置（键 -> 配置），从数据库读取；数据库未连接时为空且不缓存
        /// </summary>
        public Dictionary<string, SystemConfigInfo> ConfigMaps
        {
            get
            {
                // The field is copied to a local first, so a Reset that runs between the check and
                // the return cannot make this getter return null.
                var maps = _configMaps;
                if (maps != null) return maps;
                lock (_locker)
                {
                    if (_configMaps != null) return _configMaps;
                    // While the database is not available, a new empty map is returned and nothing
                    // is cached, so the next access tries again; in the meantime every GetValue
                    // returns an empty string.
                    if (!DbConnectHelper.IsDbOk) return new Dictionary<string, SystemConfigInfo>();
                    try
                    {
                        var list = new CommonBusiness().GetDb().Queryable<SystemConfigInfo>().ToList();
                        // Rows with a blank key are skipped. When a key appears more than once,
                        // the first row the query returned wins: two ShopCode rows keep only the
                        // first.
                        _configMaps = list.Where(t => !t.Key.IsNullOrWhiteSpace())
                            .GroupBy(t => t.Key)
                            .ToDictionary(g => g.Key, g => g.First());
                        return _configMaps;
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("读取系统配置失败", ex);
                        // A failed load is not cached, so the next access queries the database
                        // again.
                        return new Dictionary<string, SystemConfigInfo>();
                    }
                }
            }
        }

        /// <summary>
        /// 是否已注册（门店编码与门店密钥都已保存）
        /// </summary>
        public bool IsRegistered => !ShopCode.IsNullOrWhiteSpace() && !ShopKey.IsNullOrWhiteSpace();

        /// <summary>
        /// 门店编码
        /// </summary>
        public string ShopCode => GetValue(KeyShopCode);

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName => GetValue(KeyShopName);

        /// <summary>
        /// 门店密钥
        /// </summary>
        public string ShopKey => GetValue(KeyShopKey);

        /// <summary>
        /// 门店组织机构Id
        /// </summary>
        public long OrgId => GetValue(KeyOrgId).ToLong();

        /// <summary>
        /// 品牌Id
        /// </summary>
        public long BrandId => GetValue(KeyBrandId).ToLong();

        /// <summary>
        /// 美食广场Id（非美食广场为0）
        /// </summary>
        public long FoodCourtId => GetValue(KeyFoodCourtId).ToLong();

        /// <summary>
        /// 商户编码
        /// </summary>
        public string MerchantCode => GetValue(KeyMerchantCode);

        /// <summary>
        /// 基础数据初始化状态
        /// </summary>
        public BaseDataInitializedType BaseDataInitialized => (BaseDataInitializedType)GetValue(KeyBaseDataInitialized).ToInt();

        /// <summary>
        /// 保存基础数据初始化状态
        /// </summary>
        public void BaseDataInitializedState(BaseDataInitializedType state)
        {
            // The enum is stored as its integer in text form and is read back through ToInt in
            // BaseDataInitialized.
            SetValue(KeyBaseDataInitialized, ((int)state).ToString(), "基础数据初始化状态");
        }

        /// <summary>
        /// 读取配置值，没有时为空字符串
        /// </summary>
        public string GetValue(string key)
        {
            // A missing key and a null value both give an empty string, so the typed properties
            // never receive null.
            return ConfigMaps.TryGetValue(key, out var config) ? config.Value ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// 保存一项配置（有则更新，无则新增）
        /// </summary>
        public void SetValue(string key, string value, string remark = null)
        {
            // A remark is passed only when one is given; otherwise an existing row keeps the
            // remark it already has.
            SetValues(new Dictionary<string, string> { { key, value } }, remark == null ? null : new Dictionary<string, string> { { key, remark } });
        }

        /// <summary>
        /// 保存多项配置（有则更新，无则新增），保存后重新读取
        /// </summary>
        public void SetValues(Dictionary<string, string> values, Dictionary<string, string> remarks = null)
        {
            // An empty or null set returns without writing anything and without resetting the
            // cache.
            if (values == null || values.Count == 0) return;
            var db = new CommonBusiness().GetDb();
            var keys = values.Keys.ToList();
            // Existing rows for these keys are loaded so that updates keep their identity and
            // their current remark.
            var exists = db.Queryable<SystemConfigInfo>().Where(t => keys.Contains(t.Key)).ToList().ToDictionary(t => t.Key);
            var list = new List<SystemConfigInfo>();
            foreach (var kv in values)
            {
                exists.TryGetValue(kv.Key, out var config);
                config ??= new SystemConfigInfo { Key = kv.Key };
                // A null value is stored as an empty string.
                config.Value = kv.Value ?? string.Empty;
                if (remarks != null && remarks.TryGetValue(kv.Key, out var remark)) config.Remark = remark;
                // New rows get an empty remark rather than null.
                config.Remark ??= string.Empty;
                list.Add(config);
            }
            // Storageable inserts the new rows and updates the existing ones in a single command.
            db.Storageable(list).ExecuteCommand();
            // Reset runs after the write, so the next read reflects the saved values; it also
            // drops the cached app settings.
            Reset();
        }

        /// <summary>
        /// 清除缓存，下次访问时重新从数据库读取
        /// </summary>
        public void Reset()
        {
            lock (_locker)
            {
                // The app settings are cleared here as well, so the next access rereads the
                // settings file.
                _configMaps = null;
                _appConfig = null;
            }
        }

        #endregion
    }
}
