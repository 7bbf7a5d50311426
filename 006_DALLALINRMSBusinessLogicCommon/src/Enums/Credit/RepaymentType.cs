using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

/// <summary>
/// 还款类型
/// </summary>
public enum RepaymentType
{
    /// <summary>
    /// 回收总额
    /// </summary>
    [Description("回收总额")]
    回收总额 = 1,

    /// <summary>
    /// 回收订单
    /// </summary>
    [Description("回收订单")]
    回收订单 = 2,
}
