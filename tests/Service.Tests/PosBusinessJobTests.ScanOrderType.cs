/*
 * Imports the same waiting scan order as the period test. It then compares `order_type` and
 * `order_property` on the `pos_order` row with those on its `pos_consumption` bill. Each pair is
 * read as one "type,property" string through CONCAT, so a single tuple assert checks all four
 * values against "1,1".
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using Newtonsoft.Json;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>An accepted 扫码点餐 order's bill keeps the order's type and property: WX7801 is 正餐 堂食 (1, 1), not 未知 (0).</summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public Task AcceptedScanOrder_BillKeepsItsOrderTypeAndProperty() => AfterPushedOrdersSyncAsync(async () =>
    {
        var waiting = (await new OrderBusiness().GetWctOrders(1)).RList.Single(t => t.Id == WctOrderRowId);
        await ConsumptionService.BeginImportWctOrder(JsonConvert.DeserializeObject<WctOrderDataModel>(waiting.OrderData), StaffId, "Service test");
        var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_wct_order` WHERE `id` = @id", ("@id", WctOrderRowId)));
        Track(consumptionId);
        // The order row is read first, so a mismatch shows whether the type was lost on the order
        // or only when the bill was built from it.
        var order = Convert.ToString(await ScalarAsync("SELECT CONCAT(`order_type`, ',', `order_property`) FROM `pos_order` WHERE `consumption_id` = @id", ("@id", consumptionId)));
        var bill = Convert.ToString(await ScalarAsync("SELECT CONCAT(`order_type`, ',', `order_property`) FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId)));
        await ExecuteAsync("UPDATE `pos_order` SET `is_clear_table` = 1 WHERE `consumption_id` = @id", ("@id", consumptionId));

        Assert.Equal(("1,1", "1,1"), (order, bill));
    });
}
