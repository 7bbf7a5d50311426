/*
 * Query parameters pairing a trade number with a credit transaction type.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;

namespace DALLALIN.RMS.Models.ViewModels.Credit;

public record CreditQueryParaModel
{
    public string TradeNo { get; set; }
    public CreditTransactionType TransactionType { get; set; }
}
