using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 服务费类型（订单费用上的服务费方式）
/// </summary>
public enum ServiceFeeType
{
    /// <summary>
    /// 无（押金等非服务费费用）
    /// </summary>
    [Description("无")]
    None = 0,
}
