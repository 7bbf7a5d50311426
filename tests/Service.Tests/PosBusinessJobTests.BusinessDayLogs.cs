using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>操作日志 by business day: an operation made before the shop's hour is listed on the business day before.</summary>
public partial class PosBusinessJobTests
{
    private const long BeforeHourLogTable = 990000000000903;

    [Fact]
    public async Task OperationBeforeTheShopsHour_IsListedOnItsBusinessDay()
    {
        ConsumptionService bill = null;
        await BeforeTheShopsHourAsync(async () => bill = await OpenTableWithDishAsync(BeforeHourLogTable));
        var day = DateTime.Today.AddDays(-1);

        // the 操作日志 page's query for that business day
        var (logs, _) = await new OperationLogBusiness().FindUnionOperation(day, day, null, null, 0, 0, bill.OrderLogic.Consumption.SerialNumber, null, 1, 50);

        Assert.Contains(logs, t => t.OperationType == "OpenTable");
    }
}
