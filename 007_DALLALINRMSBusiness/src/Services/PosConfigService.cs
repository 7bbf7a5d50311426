/*
 * Reads and saves POS settings stored as JSON. Global settings live in one system_config row under
 * GlobalConfigKey, and per-device settings live in pos_local_config, keyed by device serial. Both
 * save paths go through MergeJson: with no property names the whole object replaces the stored
 * JSON, and with names only those keys are overwritten in the existing JSON. Each save clears the
 * matching cache so readers reload.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using SqlSugar;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// POS配置服务：本机配置（pos_local_config 按设备序列号）与全局配置（system_config 的 PosGlobalConfig 键）
    /// </summary>
    public class PosConfigService : CommonBusiness
    {
        /// <summary>
        /// 全局配置在 system_config 表中的键
        /// </summary>
        public const string GlobalConfigKey = "PosGlobalConfig";

        /// <summary>
        /// 本机配置状态：开启
        /// </summary>
        private const int LocalConfigEnabled = 1;

        #region 全局配置

        /// <summary>
        /// 从数据库读取全局配置（不走缓存），没有时返回 null
        /// </summary>
        public async Task<PosGlobalConfigVModel> GetGlobalConfigFromDb(ISqlSugarClient db = null)
        {
            // A caller may pass its own client, for example one already in a transaction.
            // Otherwise a new one is taken from GetDb.
            var config = await (db ?? GetDb()).Queryable<SystemConfigInfo>().Where(t => t.Key == GlobalConfigKey).FirstAsync();
            // A missing row or a blank value both give null rather than an empty config.
            if (config == null || config.Value.IsNullOrWhiteSpace())
            {
                return null;
            }
            return JsonConvert.DeserializeObject<PosGlobalConfigVModel>(config.Value);
        }

        /// <summary>
        /// 保存全局配置；指定属性名时只保存这些属性，其它属性保持数据库中的值
        /// </summary>
        /// <param name="config">全局配置</param>
        /// <param name="propertyNames">要保存的属性名，为空时保存全部</param>
        public async Task SavePosConfigAsync(PosGlobalConfigVModel config, params string[] propertyNames)
        {
            // A null config does nothing.
            if (config == null) return;
            // 读取、合并、写回一次只做一个：同时保存不同属性（如启动时的服务IP与端口）时不互相覆盖
            await GlobalConfigSaveLock.WaitAsync();
            try
            {
                var db = GetDb();
                var entity = await db.Queryable<SystemConfigInfo>().Where(t => t.Key == GlobalConfigKey).FirstAsync();
                // If no row exists yet, entity is null, and the merge starts from an empty object.
                var json = MergeJson(entity?.Value, config, propertyNames);
                // The merged JSON is stored through ShopConfig under GlobalConfigKey. The
                // SystemConfigInfo cache is then cleared so the next cached read sees the new
                // value.
                ShopConfig.Instance.SetValue(GlobalConfigKey, json, "POS全局配置");
                DataCache.Instance.RemoveCache<SystemConfigInfo>();
            }
            finally
            {
                GlobalConfigSaveLock.Release();
            }
        }

        /// <summary>
        /// The semaphore has one permit, so within this process only one global save can read,
        /// merge and write at a time.
        /// </summary>
        private static readonly SemaphoreSlim GlobalConfigSaveLock = new SemaphoreSlim(1, 1);

        #endregion

        #region 本机配置

        /// <summary>
        /// 保存本机配置；指定属性名时只保存这些属性，其它属性保持数据库中的值
        /// </summary>
        /// <param name="deviceSn">设备序列号</param>
        /// <param name="config">本机配置</param>
        /// <param name="propertyNames">要保存的属性名，为空时保存全部</param>
        public async Task SavePosConfigAsync(string deviceSn, PosLocalConfigVModel config, params string[] propertyNames)
        {
            if (config == null) return;
            // A blank device serial is logged, and the method returns without throwing.
            if (deviceSn.IsNullOrWhiteSpace())
            {
                LogUtil.Error("保存本机配置失败：设备序列号为空");
                return;
            }

            var db = GetDb();
            var now = DateTime.Now;
            var entity = await db.Queryable<PosLocalConfigInfo>().Where(t => t.DeviceSn == deviceSn).FirstAsync();
            if (entity == null)
            {
                var shop = ShopConfig.Instance;
                // The first save for a device creates its row. The shop fields come from
                // ShopConfig, DeviceName is this machine's name and TerminalId is 0 when there is
                // no current terminal info. With property names given, ConfigJson holds only those
                // keys.
                entity = new PosLocalConfigInfo
                {
                    Id = SnowFlakeUtil.GetId(),
                    BrandId = shop.BrandId,
                    OrgId = shop.OrgId,
                    ShopCode = shop.ShopCode,
                    ShopName = shop.ShopName,
                    DeviceSn = deviceSn,
                    DeviceName = Environment.MachineName,
                    TerminalId = ServiceContext.CurrentRunTerminalInfo?.TerminalId ?? 0,
                    ConfigJson = MergeJson(null, config, propertyNames),
                    CrossConfigJson = string.Empty,
                    StatusCode = LocalConfigEnabled,
                    SyncStatus = 0,
                    CreatedOn = now,
                    ModifiedOn = now
                };
                await db.Insertable(entity).ExecuteCommandAsync();
            }
            else
            {
                var json = MergeJson(entity.ConfigJson, config, propertyNames);
                // Only ConfigJson, SyncStatus and ModifiedOn are written. Fields such as
                // DeviceName keep what was stored when the row was created.
                await db.Updateable<PosLocalConfigInfo>()
                    .SetColumns(t => new PosLocalConfigInfo { ConfigJson = json, SyncStatus = 0, ModifiedOn = now })
                    .Where(t => t.Id == entity.Id)
                    .ExecuteCommandAsync();
            }
            DataCache.Instance.RemoveCache<PosLocalConfigInfo>();
        }

        #endregion

        /// <summary>
        /// 把配置对象的指定属性合并进已有JSON（属性名为空时取整个对象）
        /// </summary>
        private static string MergeJson(string oldJson, object config, string[] propertyNames)
        {
            // The names in propertyNames are matched against the serialized keys of config, and
            // TryGetValue compares them case-sensitively.
            var newObj = JObject.FromObject(config);
            if (propertyNames == null || propertyNames.Length == 0)
            {
                // With no property names the whole new object is returned, and the old JSON is not
                // even parsed.
                return newObj.ToString(Formatting.None);
            }

            JObject merged;
            try
            {
                // If the stored JSON cannot be parsed, the error is logged and the merge starts
                // from empty. Only the named properties then survive.
                merged = oldJson.IsNullOrWhiteSpace() ? new JObject() : JObject.Parse(oldJson);
            }
            catch (JsonException ex)
            {
                LogUtil.Error("配置JSON格式错误，按新配置保存", ex);
                merged = new JObject();
            }
            foreach (var name in propertyNames.Where(t => !t.IsNullOrWhiteSpace()))
            {
                // For example, old {"A":1,"B":2} with a new object where A=5 and B=9, and names
                // ["A"], gives {"A":5,"B":2}. A name missing from the new object is stored as
                // null, and blank names are skipped.
                merged[name] = newObj.TryGetValue(name, out var value) ? value : JValue.CreateNull();
            }
            return merged.ToString(Formatting.None);
        }
    }
}
