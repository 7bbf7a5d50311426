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
        // a bill checked out with 42.00 paid in cash, uploaded by the service
        await _service.UploadedCashBillAsync(day);

        var summary = await new ReportApi().BusinessOverviewSummaryData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });
        var detail = await new ReportApi().DayBusinessDetailData(new DayBusinessDetailReportParamModel { BeginTime = day, EndTime = day.AddDays(1), PageSize = 20 });

        Assert.Equal((42m, 1), (summary.BusinessSummary.IncomeAmount, summary.BusinessSummary.OrderCount));
        Assert.Equal(("1", "42.00", "42.00"), (detail.RowDatas.Single()["BillCount"], detail.RowDatas.Single()["IncomeAmount"], detail.RowDatas.Single()["Pay" + CashPatternId]));
    }
}
