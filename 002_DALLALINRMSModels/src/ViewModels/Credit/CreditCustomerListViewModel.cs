using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// List row for a credit customer; Phone holds the full number and HidePhone is computed from it on
/// every read.
/// </summary>
public class CreditCustomerListViewModel
{
    /// <summary>
    /// RemainAmount below is derived, never stored: a limit of 500 with 120 pending gives 380, and
    /// it goes negative when pending exceeds the limit.
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 客户来源
    /// </summary>
    public CreditCustomerSourceType SourceType { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    /// 手机号
    /// </summary>
    public string? Phone { get; set; }
    
    /// <summary>
    /// 手机号
    /// </summary>
    public string? HidePhone => PhoneHelper.Mask(Phone);

    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }

    /// <summary>
    /// 客户类型
    /// </summary>
    public CreditCustomerType Type { get; set; }

    /// <summary>
    /// 挂账限额
    /// </summary>
    public decimal CreditLimitAmount { get; set; }

    /// <summary>
    /// 待还款金额
    /// </summary>
    public decimal PendingRepaymentAmount { get; set; }

    /// <summary>
    /// 剩余限额
    /// </summary>
    public decimal RemainAmount => CreditLimitAmount - PendingRepaymentAmount;

}
