using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

/// <summary>
/// 挂账客户来源
/// </summary>
public enum CreditCustomerSourceType
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    全部 = 0,

    /// <summary>
    /// 门店自建
    /// </summary>
    [Description("门店自建")]
    门店自建 = 1,
}
