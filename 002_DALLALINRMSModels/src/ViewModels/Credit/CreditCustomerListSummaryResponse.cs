using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

/// <summary>
/// 挂账客户列表统计响应模型
/// </summary>
public class CreditCustomerListSummaryResponse
{
    /// <summary>
    /// 挂账客户分页列表
    /// </summary>
    public PagedList<CreditCustomerListViewModel> PagedList { get; set; } = null!;

    /// <summary>
    /// 状态统计列表
    /// </summary>
    public List<CreditCustomerStatusCountItem> StatusCountList { get; set; } = new List<CreditCustomerStatusCountItem>();

    /// <summary>
    /// 状态统计项
    /// </summary>
    public class CreditCustomerStatusCountItem
    {
        /// <summary>
        /// 客户状态 0-全部 1-已挂账 2-未挂账
        /// </summary>
        public int CustomerUseType { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }
        
        /// <summary>
        /// 显示的名称
        /// </summary>
        public string DisplayName => CustomerUseType switch
        {
            0 => $"全部客户({Count})",
            1 => $"已挂账({Count})",
            2 => $"未挂账({Count})",
            _ => ""
        };
    }
}
