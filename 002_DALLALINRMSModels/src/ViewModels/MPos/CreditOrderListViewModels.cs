using DALLALIN.RMS.Models.ViewModels.Credit;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 获取挂账客户列表请求
    /// </summary>
    public class GetCreditCustomerListRequest
    {
        /// <summary>
        /// 搜索关键字（公司名称或手机号）
        /// </summary>
        public string? Keyword { get; set; }
    }

    /// <summary>
    /// 获取挂账客户列表结果
    /// </summary>
    public class GetCreditCustomerListResult
    {
        /// <summary>
        /// 客户列表
        /// </summary>
        public List<CreditCustomerListViewModel> Customers { get; set; } = new();
    }
}
