/*
 * Queries the cloud "upgrade" endpoints for a newer installer link and for the latest release of
 * one client type.
 */
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ResponseModel.Upgrade;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 升级接口（云端）
    /// </summary>
    public partial class UpgradeApi : BaseApi
    {
        /// <summary>
        /// 获取比当前版本号新的安装包下载地址；已是最新版本时返回空
        /// </summary>
        /// <param name="hostVersion">当前主程序版本号</param>
        public async Task<string> GetVersionDownloadUrl(int hostVersion)
        {
            // The version is sent as a plain integer; an up-to-date host gets an empty result.
            return await PostAsync<string>("upgrade/GetVersionDownloadUrl", new { hostVersion });
        }

        /// <summary>
        /// 某类客户端已发布的最新版本；没有时返回 null
        /// </summary>
        public async Task<LastClientUpgradeResponseModel> GetClientLastVersion(ClientUpgradeType clientType)
        {
            // The enum is cast to int so the request carries its numeric value.
            return await PostAsync<LastClientUpgradeResponseModel>("upgrade/GetClientLastVersion", new { clientType = (int)clientType });
        }
    }
}
