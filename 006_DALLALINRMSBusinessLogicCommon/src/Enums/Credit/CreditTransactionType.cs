using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

/// <summary>
/// 挂账交易类型
/// </summary>
public enum CreditTransactionType
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    All = 0,

    /// <summary>
    /// 挂账
    /// </summary>
    [Description("挂账")]
    Credit = 1,

    /// <summary>
    /// 还款
    /// </summary>
    [Description("还款")]
    Repayment = 2,

    /// <summary>
    /// 撤销挂账
    /// </summary>
    [Description("撤销挂账")]
    CancelCredit = 3,

    /// <summary>
    /// 还款撤销
    /// </summary>
    [Description("还款撤销")]
    CancelRepayment = 4,

    /// <summary>
    /// 同 Credit
    /// </summary>
    [Description("挂账")]
    挂账 = Credit,

    /// <summary>
    /// 同 Repayment
    /// </summary>
    [Description("还款")]
    还款 = Repayment,

    /// <summary>
    /// 同 CancelCredit
    /// </summary>
    [Description("撤销挂账")]
    撤销挂账 = CancelCredit,

    /// <summary>
    /// 同 CancelRepayment
    /// </summary>
    [Description("还款撤销")]
    还款撤销 = CancelRepayment,
}
