using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

/// <summary>
/// 挂账客户类型
/// </summary>
public enum CreditCustomerType
{
    /// <summary>
    /// 全部
    /// </summary>
    [Description("全部")]
    全部 = 0,

    /// <summary>
    /// 个人
    /// </summary>
    [Description("个人")]
    个人 = 1,

    /// <summary>
    /// 企业
    /// </summary>
    [Description("企业")]
    企业 = 2,

    /// <summary>
    /// 同 个人
    /// </summary>
    [Description("个人")]
    Personal = 个人,
}
