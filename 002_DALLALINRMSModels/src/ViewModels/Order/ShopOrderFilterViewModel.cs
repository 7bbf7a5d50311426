/*
 * Holds order-list filters whose date range defaults, at construction, to a window computed from
 * local time.
 */
namespace DALLALIN.RMS.Models.ViewModels.Order;

public class ShopOrderFilterViewModel
{
    public ShopOrderFilterViewModel()
    {

        // Example: built at any hour of day D, the minimum is D-180 at 00:00:00 and the maximum is
        // D+2 at 23:59:59. Date truncates to midnight, and AddSeconds(-1) backs off from D+3.
        DefaultMinDate = DateTime.Now.AddDays(-180).Date;
        DefaultMaxDate = DateTime.Now.Date.AddDays(3).AddSeconds(-1);
        BeginDate = DefaultMinDate;
        EndDate = DefaultMaxDate;
    }

    public DateTime BeginDate { get; set; }

    public DateTime EndDate { get; set; }

    public int QueryDateType { get; set; } = 3;

    public readonly DateTime DefaultMinDate;
    public readonly DateTime DefaultMaxDate;

    public List<int> OrderTypeList { get; set; } = new List<int>();
    public List<int> OrderSourceList { get; set; } = new List<int>();
    public List<long> PaymentList { get; set; } = new List<long>();
    public List<int> InvoiceTypeList { get; set; } = new List<int>();

    //是否预约列表
    public int IsDepositType { get; set; }
}
