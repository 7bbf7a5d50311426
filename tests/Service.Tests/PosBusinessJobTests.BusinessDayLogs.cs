using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ViewModels;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>操作日志 by business day: an operation made before the shop's hour is listed on the business day before.</summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task OperationBeforeTheShopsHour_IsListedOnItsBusinessDay()
    {
        const string content = "登录：Service test before the shop's hour";
        // as the login page logs a sign-in
        await BeforeTheShopsHourAsync(() => BaseService.AddSystemOperationLog(LogOperationType._1991000, content));
        var day = DateTime.Today.AddDays(-1);
        try
        {
            // the 操作日志 page's query for that business day
            var (logs, _) = await new OperationLogBusiness().FindUnionOperation(day, day, null, null, StaffId, 0, null, content, 1, 50);

            Assert.NotEmpty(logs);
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `pos_system_operation_log` WHERE `operator_id` = @staff AND `content` = @content", ("@staff", StaffId), ("@content", content));
        }
    }
}
