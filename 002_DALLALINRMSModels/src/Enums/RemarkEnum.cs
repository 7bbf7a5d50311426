using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 备注类的原因类型（值同 ReasonTypeEnum）
/// </summary>
public enum RemarkEnum
{
    /// <summary>
    /// 订单（整单）备注
    /// </summary>
    [Description("整单备注")]
    订单备注 = DALLALIN.RMS.BusinessLogicCommon.Enums.ReasonTypeEnum.CustomOrder,
}
