using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ParamModel.Report;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The POS's 营业概况 and 每日营业明细, asked in this process of the cloud stand-in, over a bill the service's upload worker sent it.
/// </summary>
[Collection(ServiceCollection.Name)]
public class ReportTests
{
    private readonly ServiceFixture _service;

    public ReportTests(ServiceFixture service) => _service = service;

    [Fact]
    public async Task BillUploadedByTheService_CountsInBusinessOverviewAndDayDetail()
    {
        // a business day of its own, far back, so that no other bill counts
        var day = new DateTime(2001, 1, 1).AddDays(Random.Shared.Next(3650));
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        _service.Track(id);
        // a bill checked out (99) with 42.00 paid (pay status 3) in cash, queued for upload as the worker reads it
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `consumption_status`, `business_date`, `total_origin_amount`, `total_income_amount`, `people_num`, `status_code`) " +
                           "VALUES (@id, 99, @day, 42, 42, 2, 1)", ("@id", id), ("@day", day));
        await ExecuteAsync("INSERT INTO `pos_consumption_pay` (`id`, `consumption_id`, `payment_pattern_id`, `payment_name`, `paid_amount`, `pay_status`, `status_code`) " +
                           "VALUES (@id, @id, @cash, 'Test cash', 42, 3, 1)", ("@id", id), ("@cash", CashPatternId));
        await _service.UploadForReportsAsync(id);

        var summary = await new ReportApi().BusinessOverviewSummaryData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });
        var detail = await new ReportApi().DayBusinessDetailData(new DayBusinessDetailReportParamModel { BeginTime = day, EndTime = day.AddDays(1), PageSize = 20 });

        Assert.Equal((42m, 1), (summary.BusinessSummary.IncomeAmount, summary.BusinessSummary.OrderCount));
        Assert.Equal(("1", "42.00", "42.00"), (detail.RowDatas.Single()["BillCount"], detail.RowDatas.Single()["IncomeAmount"], detail.RowDatas.Single()["Pay" + CashPatternId]));
    }
}
