using Bunit;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using DALLALIN.RMS.POS.Pages.Order;
using Newtonsoft.Json;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 接单管理 tags an accepted 扫码点餐 order as the cloud sent it: WX7801 opened its table, so it reads 开单.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public Task AcceptedScanOrderThatOpenedItsTable_ReadsOpenOrder() => AfterPushedOrdersSyncAsync(async () =>
    {
        var waiting = (await new OrderBusiness().GetWctOrders(1)).RList.Single(t => t.Id == WctOrderRowId);
        await ConsumptionService.BeginImportWctOrder(JsonConvert.DeserializeObject<WctOrderDataModel>(waiting.OrderData), StaffId, "Service test");
        var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_wct_order` WHERE `id` = @id", ("@id", WctOrderRowId)));
        Track(consumptionId);
        // its table A2 (212) free again for the other test that accepts WX7801
        await ExecuteAsync("UPDATE `pos_order` SET `is_clear_table` = 1 WHERE `consumption_id` = @id", ("@id", consumptionId));

        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<WctOrderPage>(0); b.CloseComponent(); });
        await using var __ = context;
        root.WaitForAssertion(() => Assert.NotEmpty(root.FindAll(".status-tabs__tab")), TimeSpan.FromSeconds(30));
        // the page's own first load (待接单) may end after the tab's and list its orders: the tab is pressed again until its list shows
        for (var i = 0; ; i++)
        {
            await root.InvokeAsync(() => root.FindAll(".status-tabs__tab").Single(t => t.TextContent.Trim() == "已接单").Click());
            try
            {
                root.WaitForAssertion(() => Assert.Equal("开单", root.FindAll(".order-item").Single(t => t.TextContent.Contains("WX7801")).QuerySelector(".order-item__resettle-tag")!.TextContent.Trim()), TimeSpan.FromSeconds(5));
                break;
            }
            catch (Bunit.Extensions.WaitForHelpers.WaitForFailedException) when (i < 5) { }
        }
    });
}
