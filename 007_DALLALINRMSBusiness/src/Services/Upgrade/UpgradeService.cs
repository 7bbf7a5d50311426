/*
 * Asks the cloud through UpgradeApi for the latest published version of one client type. It logs
 * the version number and id when a version exists and returns the result unchanged, null included.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ResponseModel.Upgrade;

namespace DALLALIN.RMS.Business.Services.Upgrade
{
    /// <summary>
    /// 客户端升级：查询云端已发布的最新版本
    /// </summary>
    public class UpgradeService
    {
        /// <summary>
        /// 某类客户端已发布的最新版本；云端没有该类客户端的版本时返回 null
        /// </summary>
        public async Task<LastClientUpgradeResponseModel> GetClientLastVersion(ClientUpgradeType clientType)
        {
            var last = await new UpgradeApi().GetClientLastVersion(clientType);
            if (last != null)
            {
                LogUtil.Info($"{clientType} 最新版本：{last.VersionNo}（{last.VersionId}）");
            }
            return last;
        }
    }
}
