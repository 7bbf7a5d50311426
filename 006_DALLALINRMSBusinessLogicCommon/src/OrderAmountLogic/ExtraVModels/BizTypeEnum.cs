using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

/// <summary>
/// 团购券交易类型（支付记录扩展信息中的核销/撤销记录）；没有取值依据，按顺序编号
/// </summary>
public enum BizTypeEnum
{
    /// <summary>
    /// 核销
    /// </summary>
    [Description("核销")]
    Use = 1,

    /// <summary>
    /// 撤销核销
    /// </summary>
    [Description("撤销")]
    Cancel = 2,
}
