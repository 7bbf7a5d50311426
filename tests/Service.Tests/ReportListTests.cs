using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ParamModel.Report;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The POS's paged reports (时段营业统计, 区域桌台统计, 退菜统计), asked in this process of the cloud stand-in, over a table bill with one returned dish
/// that the service's upload worker sent it.
/// </summary>
[Collection(ServiceCollection.Name)]
public class ReportListTests
{
    // the bill's table: none of the shop's, so that no other test finds it taken
    private const long ReportTable = 990000000000184;
    private readonly ServiceFixture _service;

    public ReportListTests(ServiceFixture service) => _service = service;

    [Fact]
    public async Task TableBillUploadedByTheService_CountsInTheTimeFloorAndReturnReports()
    {
        // a business day of its own, far back, so that no other bill counts
        var day = new DateTime(2001, 1, 1).AddDays(Random.Shared.Next(3650));
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue - 10);
        _service.Track(id);
        // a table bill checked out (99, its order left the table) in its service period on the fixture's floor: a bowl sold (12.50) and one returned
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `consumption_status`, `business_date`, `created_on`, `bill_date`, `table_ids`, `table_names`, `floor_ids`, `floor_names`, " +
                           "`business_timespan_name`, `total_origin_amount`, `total_income_amount`, `people_num`, `status_code`) " +
                           "VALUES (@id, 99, @day, @day, @day, @table, 'Report table', @floor, 'Test floor', 'Test period', 12.5, 12.5, 2, 1)",
            ("@id", id), ("@day", day), ("@table", ReportTable), ("@floor", FloorId));
        await ExecuteAsync("INSERT INTO `pos_order` (`id`, `consumption_id`, `table_id`, `table_name`, `floor_id`, `floor_name`, `people_num`, `total_origin_amount`, `order_status`, `status_code`) " +
                           "VALUES (@order, @id, @table, 'Report table', @floor, 'Test floor', 2, 12.5, 100, 1)", ("@order", id + 1), ("@id", id), ("@table", ReportTable), ("@floor", FloorId));
        foreach (var (dish, isReturn, amount) in new[] { (id + 2, 0, 12.5m), (id + 3, 1, 0m) })
        {
            await ExecuteAsync("INSERT INTO `pos_order_dish` (`id`, `consumption_id`, `order_id`, `item_type`, `item_id`, `item_name`, `item_num`, `item_origin_price`, `item_origin_amount`, `item_actual_amount`, `is_return`, `status_code`) " +
                               "VALUES (@dish, @id, @order, 1, 990000000000131, 'Test noodles', 1, 12.5, @amount, @amount, @return, 1)",
                ("@dish", dish), ("@id", id), ("@order", id + 1), ("@amount", amount), ("@return", isReturn));
        }
        await _service.UploadForReportsAsync(id);

        var api = new ReportApi();
        var periods = await api.TimeSpanBusinessStatisticsData(new TimeSpanBusinessStatisticsReportParamModel { BeginTime = day, EndTime = day, TimeDimension = 1, PageSize = 20 });
        var tables = await api.FloorTableStatisticsData(new FloorTableStatisticsReportParamModel { BeginTime = day, EndTime = day, PageSize = 20 });
        var returns = await api.GetReturnDishStatisticsData(new ReturnDishStatisticsParamModel { BeginTime = day, EndTime = day, PageSize = 20 });

        Assert.Equal(("Test period", 12.5m, 1, 2), (periods.Items.Single().TimeSpan, periods.Items.Single().IncomeAmount, periods.Items.Single().OrderCount, periods.Items.Single().RoomPeopleNum));
        Assert.Equal(("Test floor", "Report table", 12.5m, 1), (tables.Items.Single().FloorName, tables.Items.Single().TableName, tables.Items.Single().IncomeAmount, tables.Items.Single().OrderCount));
        Assert.Equal(("Test noodles", 1m, 12.5m), (returns.Items.Single().DishName, returns.Items.Single().ReturnUnitNum, returns.Items.Single().ReturnAmount));
    }
}
