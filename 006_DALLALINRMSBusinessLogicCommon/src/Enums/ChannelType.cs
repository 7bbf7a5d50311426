using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 渠道类型（优惠券、菜品价格的适用渠道）
/// </summary>
public enum ChannelType
{
    /// <summary>
    /// POS
    /// </summary>
    [Description("POS")]
    Pos = 1,

    /// <summary>
    /// 顾客端
    /// </summary>
    [Description("顾客端")]
    EndUser = 2,

    /// <summary>
    /// RMS2
    /// </summary>
    [Description("RMS2")]
    RMS2 = 3,

    /// <summary>
    /// 同 Pos
    /// </summary>
    [Description("POS")]
    PosClient = Pos,
}
