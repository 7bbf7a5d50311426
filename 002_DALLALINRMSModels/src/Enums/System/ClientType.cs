namespace DALLALIN.RMS.Models.Enums.System;

/// <summary>
/// 终端类型
/// </summary>
public enum ClientType
{
    /// <summary>
    /// Values 2 and 4 are skipped. Numbers differ from ClientUpgradeType, where KDS is 2 rather
    /// than 6.
    /// </summary>
    POS = 1,

    DCB = 3,

    API = 5,

    KDS = 6,

    MPOS = 7,

    EMenu = 8,

    /// <summary>
    /// POS客户端（同 POS）
    /// </summary>
    PosClient = POS,

    /// <summary>
    /// 同 POS
    /// </summary>
    Pos = POS,

    /// <summary>
    /// 本地服务（运行接口的终端，同 API）
    /// </summary>
    WinService = API
}
