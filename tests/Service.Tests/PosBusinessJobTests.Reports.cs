using Bunit;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Models.ParamModel.Report;
using DALLALIN.RMS.POS.Pages.Report;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 营业概况 → 收款对账: the payment rows of the bills the service uploaded, by payment method.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task PaymentReconciliation_ListsTheUploadedBillsPayment()
    {
        // a business day of its own, far back, with one bill checked out and paid 42.00 in cash, uploaded by the service
        var day = new DateTime(2001, 1, 1).AddDays(Random.Shared.Next(3650));
        await _service.UploadedCashBillAsync(day);
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");

        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b =>
        {
            b.OpenComponent<BusinessOverview_PayPage>(0);
            b.AddAttribute(1, nameof(BusinessOverview_PayPage.Param), new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });
            b.CloseComponent();
        });
        await using var _ = context;

        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".table-row"), r => r.TextContent.Contains("Test cash") && r.TextContent.Contains("42")), TimeSpan.FromSeconds(20));
    }
}
