/*
 * Pairs a paged list of credit transactions with a list of counts per transaction type. Each count
 * item builds its label from the type's name followed by the count in parentheses, so a Count of 5
 * shows as "name(5)".
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

public class CreditTransactionListSummaryResponseModel
{
    /// <summary>
    /// 分页列表
    /// </summary>
    public PagedList<CreditTransactionListViewModel> PagedList { get; set; } = null!;

    /// <summary>
    /// 交易类型统计列表
    /// </summary>
    public List<TransactionTypeCountItem> TypeCountList { get; set; } = new List<TransactionTypeCountItem>();

    /// <summary>
    /// DisplayName is computed again on every read, so setting TransactionType or Count changes the
    /// label at once.
    /// </summary>
    public class TransactionTypeCountItem
    {
        /// <summary>
        /// 交易类型
        /// </summary>
        public CreditTransactionType TransactionType { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }
        
        /// <summary>
        /// 显示的名称
        /// </summary>
        public string DisplayName => $"{TransactionType.ToName()}({Count})";
    }
}
