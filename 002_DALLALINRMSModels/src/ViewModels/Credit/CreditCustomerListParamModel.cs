using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// Filter for the credit customer list.
/// </summary>
public class CreditCustomerListParamModel: BaseListParamModel
{
    public string? SearchKeyWord { get; set; }

    /// <summary>
    /// 客户来源
    /// </summary>
    public CreditCustomerSourceType SourceType { get; set; }

    /// <summary>
    /// CustomerUseType below uses 0 for all, 1 for customers with credit and 2 for those without,
    /// matching CreditCustomerStatusCountItem.
    /// </summary>
    public CreditCustomerType Type { get; set; }

    /// <summary>
    /// 0-全部 1-已挂账 2-未挂账
    /// </summary>
    public int CustomerUseType { get; set; } = 0;

    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }
}
