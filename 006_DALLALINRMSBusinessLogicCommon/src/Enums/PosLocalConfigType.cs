using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 门店离线配置的名称（DataCache.OfflineShopConfigs 的 ConfigName）
/// </summary>
public enum PosLocalConfigType
{
    /// <summary>
    /// POS 本地（离线）配置：网络端口、服务IP、运行方式等，存于 system_config 的 PosGlobalConfig 键
    /// </summary>
    [Description("POS本地配置")]
    PosLocalConfig = 1,
}
