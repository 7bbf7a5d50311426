using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// Record used for both create and edit; an Id of 0 means create.
/// </summary>
public record CreditCustomerSaveModel
{
    /// <summary>
    /// 挂账客户ID(新增时传0)
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 名称(微信关联后昵称会被同步覆盖)
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 手机号
    /// </summary>
    public string? Phone { get; set; }

    /// <summary>
    /// 是否检查挂账限额
    /// </summary>
    public bool IsCheck { get; set; }

    /// <summary>
    /// 检查类型
    /// </summary>
    public CreditCheckType CheckType { get; set; }

    /// <summary>
    /// 挂账限额
    /// </summary>
    public decimal CreditLimitAmount { get; set; }

    /// <summary>
    /// 挂账限额字符串
    /// </summary>
    public string CreditLimitAmountStr
    {
        // A limit of 0 is shown as an empty string, so the form cannot tell 0 apart from unset.
        get => CreditLimitAmount == 0 ? "" : CreditLimitAmount.ToString();
        // The text is parsed through ToDecimal, so anything written here overwrites
        // CreditLimitAmount.
        set => CreditLimitAmount = value.ToDecimal();
    }

    /// <summary>
    /// 客户类型
    /// </summary>
    public CreditCustomerType CustomerType { get; set; }

    /// <summary>
    /// 客户类型字符串
    /// </summary>
    public string CustomerTypeStr
    {
        // Exposes the enum as its numeric text, so 2 becomes "2" and parsing back casts without a
        // range check.
        get => ((int)CustomerType).ToString();
        set => CustomerType = (CreditCustomerType)value.ToInt();
    }

    /// <summary>
    /// 私密密码
    /// </summary>
    public string? Password { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }
    
    /// <summary>
    /// 操作机构ID(新增/编辑都必填)
    /// </summary>
    public long OperOrgId { get; set; }
    
    /// <summary>
    /// 操作用户ID(新增/编辑都必填)
    /// </summary>
    public long OperUserId { get; set; }
}
