using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ParamModel.Report;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 营业概况, 菜品综合统计 and 时段营业统计, asked in this process of the cloud stand-in: a handheld bill's order type by its name, a dish's share of a
/// whole-bill coupon, and the 美团 takeout bill the cloud made itself (7701's, 38.00) in its service period.
/// </summary>
[Collection(ServiceCollection.Name)]
public class ReportNamesAndSharesTests
{
    private const long Dish = 990000000001001;
    private readonly ServiceFixture _service;

    public ReportNamesAndSharesTests(ServiceFixture service) => _service = service;

    /// <summary>A bill checked out on a business day of its own, far back, of the order type, with the dish rows (flag, amount) and the promo rows
    /// (the dish's flag, amount) of a 满100减20 member coupon (8), uploaded by the service's worker; its day.</summary>
    private async Task<DateTime> UploadedBillAsync(int orderType, (string Flag, decimal Amount)[] dishes, (string Flag, decimal Amount)[] promos)
    {
        var day = new DateTime(2001, 1, 1).AddDays(Random.Shared.Next(3650));
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue - 10);
        _service.Track(id);
        var (origin, promo) = (dishes.Sum(d => d.Amount), promos.Sum(p => p.Amount));
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `consumption_status`, `business_date`, `order_type`, `total_origin_amount`, `total_promo_amount`, `total_income_amount`, `people_num`, `status_code`) " +
                           "VALUES (@id, 99, @day, @type, @origin, @promo, @income, 2, 1)", ("@id", id), ("@day", day), ("@type", orderType), ("@origin", origin), ("@promo", promo), ("@income", origin - promo));
        for (var i = 0; i < dishes.Length; i++)
        {
            await ExecuteAsync("INSERT INTO `pos_order_dish` (`id`, `consumption_id`, `item_type`, `item_id`, `item_name`, `item_num`, `item_origin_price`, `item_origin_amount`, `item_actual_amount`, `u_id`, `group_uni_flag`, `status_code`) " +
                               "VALUES (@dish, @id, 1, @item, 'Test chicken', 2, @price, @amount, @amount, @flag, @flag, 1)",
                ("@dish", id + 1 + i), ("@id", id), ("@item", Dish), ("@price", dishes[i].Amount / 2), ("@amount", dishes[i].Amount), ("@flag", dishes[i].Flag));
        }
        for (var i = 0; i < promos.Length; i++)
        {
            await ExecuteAsync("INSERT INTO `pos_consumption_promo` (`id`, `consumption_id`, `promo_code`, `item_group_uni_flag`, `total_promo_amount`, `status_code`) VALUES (@promo, @id, 8, @flag, @amount, 1)",
                ("@promo", id + 5 + i), ("@id", id), ("@flag", promos[i].Flag), ("@amount", promos[i].Amount));
        }
        await _service.UploadForReportsAsync(id);
        return day;
    }

    [Fact]
    public async Task HandheldBill_IsNamedByItsOrderType()
    {
        // a bill the handheld opened: order type 23 (设备下单)
        var day = await UploadedBillAsync(23, new[] { ("h30b-a", 42m) }, Array.Empty<(string, decimal)>());

        var summary = await new ReportApi().BusinessOverviewSummaryData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });

        var row = Assert.Single(summary.OrderTypeStatistics);
        Assert.Equal(("设备下单", 42m, 1), (row.TypeName, row.IncomeAmount, row.OrderCount));
    }

    [Fact]
    public async Task WholeBillCoupon_CountsInEachDishsPromoAndIncome()
    {
        // three lines of two at 38.00 (228.00), 20.00 off the bill, shared by the lines: 208.00 taken
        var day = await UploadedBillAsync(1, new[] { ("h30b-1", 76m), ("h30b-2", 76m), ("h30b-3", 76m) }, new[] { ("h30b-1", 6.67m), ("h30b-2", 6.67m), ("h30b-3", 6.66m) });

        var dishes = await new ReportApi().GetDishComprehensiveStatisticsData(new DishComprehensiveStatisticsParamModel { BeginTime = day, EndTime = day, PageSize = 20 });

        var row = Assert.Single(dishes.Items);
        Assert.Equal(("Test chicken", 228m, 20m, 208m), (row.DishName, row.SaleAmount, row.PromoAmount, row.IncomeAmount));
    }

    [Fact]
    public async Task TakeoutBillTheCloudMade_CountsInBusinessOverview_InItsServicePeriod()
    {
        // the stand-in made it on the shop's business day as it started: yesterday's before 05:00, else today's
        var (begin, end) = (DateTime.Today.AddDays(-1), DateTime.Today);

        var summary = await new ReportApi().BusinessOverviewSummaryData(new BusinessOverviewReportParamModel { BeginTime = begin, EndTime = end });
        var periods = await new ReportApi().TimeSpanBusinessStatisticsData(new TimeSpanBusinessStatisticsReportParamModel
        {
            BeginTime = begin, EndTime = end, StatisticsType = 1, TimeDimension = 1, OrderSourceList = new() { 24 }, PageSize = 20
        });

        Assert.Contains(summary.OrderSourceStatistics, s => (s.TypeName, s.IncomeAmount, s.OrderCount) == ("美团", 38m, 1));
        var period = Assert.Single(periods.Items);
        Assert.Equal(38m, period.IncomeAmount);
        Assert.Contains(period.TimeSpan, new[] { "午市", "晚市" });
    }
}
