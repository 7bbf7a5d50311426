using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单费用类型
/// </summary>
public enum OrderFeeType
{
    /// <summary>
    /// 服务费
    /// </summary>
    [Description("服务费")]
    ServiceFee = 1,

    /// <summary>
    /// 押金
    /// </summary>
    [Description("押金")]
    DepositType = 2,

    /// <summary>
    /// 预付款
    /// </summary>
    [Description("预付款")]
    PrepareAmount = 3,

    /// <summary>
    /// 其他
    /// </summary>
    [Description("其他")]
    Other = 4,

    /// <summary>
    /// 备用金
    /// </summary>
    [Description("备用金")]
    备用金 = 5,

    /// <summary>
    /// 同 DepositType（订单中心按它判断快餐单有无可退押金）
    /// </summary>
    [Description("押金")]
    ServiceCharge = DepositType,

    /// <summary>
    /// 同 ServiceFee
    /// </summary>
    [Description("服务费")]
    服务费 = ServiceFee,

    /// <summary>
    /// 同 DepositType
    /// </summary>
    [Description("押金")]
    Deposit = DepositType,

    /// <summary>
    /// 同 DepositType
    /// </summary>
    [Description("押金")]
    Deposits = DepositType,

    /// <summary>
    /// 同 PrepareAmount（开台预付）
    /// </summary>
    [Description("预付款")]
    OpenTablePrepayment = PrepareAmount,

    /// <summary>
    /// 同 PrepareAmount
    /// </summary>
    [Description("预付款")]
    预付款 = PrepareAmount,
}
