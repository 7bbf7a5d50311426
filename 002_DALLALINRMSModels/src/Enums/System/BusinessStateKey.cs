using DALLALIN.RMS.Models.Enums.WebApi;
using DALLALIN.RMS.Models.Enums.System;

namespace DALLALIN.RMS.Models.Enums.System;
/// <summary>
/// POS本地共享命名管道 系统及运营状态
/// </summary>
public enum BusinessStateKey
{
    /// <summary>
    /// 网络状态
    /// </summary>
    NetStatusType,
    /// <summary>
    /// 是否收到取号通知
    /// </summary>
    TakeNumberNotify,
    /// <summary>
    /// 消息中心（MQTT）网络是否可用 1是
    /// </summary>
    MQTT_NETWORK
}
