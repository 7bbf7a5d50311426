using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// Filter for credit transactions of one customer within a time range.
/// </summary>
public class CreditTransactionListParamModel : BaseListParamModel
{
    /// <summary>
    /// 客户ID
    /// </summary>
    public long CustomerId { get; set; }
    
    /// <summary>
    /// 交易类型
    /// </summary>
    public CreditTransactionType TransactionType { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }
    
    /// <summary>
    /// End of the time range; how its boundary is treated is decided by the query.
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// 搜索关键字
    /// </summary>
    public string? SearchKeyWord { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? Remark { get; set; }

    /// <summary>
    /// 收款班次（0 为不限）
    /// </summary>
    public long HandoverId { get; set; }
}
