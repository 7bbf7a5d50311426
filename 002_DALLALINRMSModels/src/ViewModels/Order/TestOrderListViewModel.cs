/*
 * Flat order-list row that keeps the raw OrderSource number next to its display text and holds
 * preformatted payment and paid descriptions.
 */
namespace DALLALIN.RMS.Models.ViewModels.Order;

public class TestOrderListViewModel
{
    public long ConsumptionId { get; set; }
    public string SerialNumber { get; set; }
    public decimal ConsumptionAmount { get; set; }
    public string TableName { get; set; }
    public string TakeNumber { get; set; }
    public int OrderSource { get; set; }
    public string OrderSourceStr { get; set; }
    public string PaymentNames { get; set; }
    public string PaidDesc { get; set; }
}
