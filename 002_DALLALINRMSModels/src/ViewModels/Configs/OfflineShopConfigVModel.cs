using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Configs
{
    /// <summary>
    /// 门店离线配置（配置名与其 JSON 内容）
    /// </summary>
    public class OfflineShopConfigVModel
    {
        /// <summary>
        /// 配置名称
        /// </summary>
        public PosLocalConfigType ConfigName { get; set; }

        /// <summary>
        /// 配置内容（JSON）
        /// </summary>
        public string ConfigJson { get; set; }
    }
}
