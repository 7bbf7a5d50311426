/*
 * Saves the shop's system configuration to the cloud first, then writes it into the local
 * system_config entry. The incoming value is Base64-encoded, Zstd-compressed UTF-8 JSON. It is
 * decoded and parsed before the cloud call, so a malformed payload throws before anything is saved
 * anywhere. Locally the new JSON either replaces the stored value or overwrites only the listed
 * top-level properties. Afterwards the cached SystemConfigInfo entries are dropped so that the
 * next read reloads them.
 */
using System.Text;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.ShopConfig;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RMS.Business.Services.Config
{
    /// <summary>
    /// 门店系统配置（线上配置，system_config 表 ShopSystemConfig 键）保存：先保存到云端，再合并到本地
    /// </summary>
    public class ShopConfigService : CommonBusiness
    {
        /// <summary>
        /// 保存门店系统配置
        /// </summary>
        /// <param name="model">ShopConfig 为配置 JSON 经 UTF-8、Zstd 压缩、Base64 编码；UpdateProperties 为只更新的字段，空为全部</param>
        public async Task SaveShopConfigAsync(ShopConfigViewModel model)
        {
            if (model == null || model.ShopConfig.IsNullOrWhiteSpace())
            {
                throw new MessageException("门店配置为空");
            }
            var json = Encoding.UTF8.GetString(CompressUtil.UnCompressByZstd(Convert.FromBase64String(model.ShopConfig)));
            var config = JObject.Parse(json);

            // The original encoded model is sent to the cloud. The parsed JObject is used only for
            // the local merge.
            if (!await new ShopApi().SaveShopConfig(model))
            {
                throw new MessageException("保存门店配置失败");
            }

            var entity = await GetDb().Queryable<SystemConfigInfo>().Where(t => t.Key == DataCache.ShopSystemConfigKey).FirstAsync();
            var merged = MergeConfig(entity?.Value, config, model.UpdateProperties);
            ShopConfig.Instance.SetValue(DataCache.ShopSystemConfigKey, merged, "门店系统配置");
            // Clears the cached config list so readers do not keep the value from before SetValue.
            DataCache.Instance.RemoveCache<SystemConfigInfo>();
        }

        /// <summary>
        /// 合并配置：指定字段时只用新配置的这些字段覆盖原配置，否则整体替换
        /// </summary>
        private static string MergeConfig(string oldJson, JObject config, string[] updateProperties)
        {
            // Full replacement also applies when nothing is stored locally yet, because there is
            // nothing to merge into.
            if (updateProperties == null || updateProperties.Length == 0 || oldJson.IsNullOrWhiteSpace())
            {
                return config.ToString(Formatting.None);
            }
            var old = JObject.Parse(oldJson);
            foreach (var name in updateProperties.Where(t => !t.IsNullOrWhiteSpace()))
            {
                // The name is matched ignoring case against the new config, and the stored key
                // takes the casing found in the new config.
                var token = config.Property(name, StringComparison.OrdinalIgnoreCase);
                if (token == null)
                {
                    // A listed property that is absent from the new config is deleted locally, so
                    // listing a name is also how a property gets removed.
                    old.Remove(name);
                }
                else
                {
                    old[token.Name] = token.Value.DeepClone();
                }
            }
            return old.ToString(Formatting.None);
        }
    }
}
