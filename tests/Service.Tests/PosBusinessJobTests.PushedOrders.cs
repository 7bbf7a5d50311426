using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.ThirdTakeout;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.Enums.ThirdPlatform;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using Newtonsoft.Json;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Orders the cloud pushes to the shop, as the service's takeout sync (woken by the cloud's 扫码点餐 sync message) downloads them
/// from the stand-in: its 扫码点餐 order WX7801 for table A2, waiting in 接单管理, and its 美团 takeout order 7701, waiting to be accepted.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long WctOrderRowId = 7801, TakeoutOrderId = 7701;

    /// <summary>Runs <paramref name="test"/> after a sync from scratch (as a shop's first), then removes the downloaded orders.</summary>
    private static async Task AfterPushedOrdersSyncAsync(Func<Task> test)
    {
        await CloudAsync();
        await ExecuteAsync("DELETE FROM `sync_data_log` WHERE `data_type` IN (8, 9)");
        try
        {
            await new ThirdTakeoutService().SyncThirdTakeout();
            // the sync has DataCache's monitor clear the cached base data within its interval: here, not in the next test's settings
            var config = DataCache.Instance.OnlineConfig;
            for (var i = 0; i < 30 && ReferenceEquals(config, DataCache.Instance.OnlineConfig); i++) await Task.Delay(100);
            await test();
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `pos_wct_order` WHERE `id` = @id", ("@id", WctOrderRowId));
            await ExecuteAsync("DELETE FROM `tp_third_takeout_order` WHERE `id` = @id", ("@id", TakeoutOrderId));
        }
    }

    [Fact]
    public Task ScanOrderFromTheCloud_WaitsInOrderTaking_AndIsAcceptedOntoItsTable() => AfterPushedOrdersSyncAsync(async () =>
    {
        var waiting = (await new OrderBusiness().GetWctOrders(1)).RList.Single(t => t.Id == WctOrderRowId);

        // 接单 on the order-taking page
        var refused = await ConsumptionService.BeginImportWctOrder(JsonConvert.DeserializeObject<WctOrderDataModel>(waiting.OrderData), StaffId, "Service test");
        var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_wct_order` WHERE `id` = @id", ("@id", WctOrderRowId)));
        Track(consumptionId);

        Assert.Equal(string.Empty, refused);
        Assert.Equal(2, Convert.ToInt32(await ScalarAsync("SELECT `status` FROM `pos_wct_order` WHERE `id` = @id", ("@id", WctOrderRowId))));
        Assert.Equal((212L, 42m), (Convert.ToInt64(await ScalarAsync("SELECT `table_id` FROM `pos_order` WHERE `consumption_id` = @id", ("@id", consumptionId))),
            Convert.ToDecimal(await ScalarAsync("SELECT `total_actual_amount` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId)))));
    });

    [Fact]
    public Task ScanOrderWaitingInOrderTaking_IsCountedUnderEveryTab() => AfterPushedOrdersSyncAsync(async () =>
    {
        var waiting = (await new OrderBusiness().GetWctOrders(1)).RList;

        // 待处理(N) while 已接单 lists
        Assert.Contains(waiting, t => t.Id == WctOrderRowId);
        Assert.Equal(waiting.Count, (await new OrderBusiness().GetWctOrders(2)).TNewOrderCount);
    });

    [Fact]
    public Task TakeoutOrderFromThePlatform_IsListed_AndAcceptedMovesItToCooking() => AfterPushedOrdersSyncAsync(async () =>
    {
        Assert.Equal(ThirdTakeoutOrderTab.WatingAcceptOrder, (await new ThirdTakeoutBusiness().FindOrderList(7)).Single(t => t.Id == TakeoutOrderId).OrderStatusTab);

        await new ThirdTakeoutService().OperateOrderAsync(new ThirdOrderOperateRequestModel { OrderId = TakeoutOrderId, OperationType = ThirdTakeoutOperationType.接单 });

        Assert.Equal(ThirdTakeoutOrderTab.WatingCooking, (await new ThirdTakeoutBusiness().FindOrderList(7)).Single(t => t.Id == TakeoutOrderId).OrderStatusTab);
    });
}
