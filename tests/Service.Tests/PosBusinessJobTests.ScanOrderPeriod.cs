/*
 * Imports the waiting scan order and checks the bill it becomes. First a service period spanning
 * the whole day and a dining table on the fixture's floor are inserted, and DataCache is cleared
 * so the service reads them. The order is then imported through BeginImportWctOrder, and the
 * bill's `business_timespan_id` and `floor_ids` are read back from `pos_consumption`. The finally
 * block deletes both rows and clears the cache again, so later tests see neither.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using Newtonsoft.Json;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>An accepted 扫码点餐 bill carries the current service period and its table's floor, as 餐段分布 and 区域分布 count it.</summary>
public partial class PosBusinessJobTests
{
    private const long ScanPeriodId = 990000000000505, ScanTableId = 212;

    [Fact]
    public Task AcceptedScanOrder_CarriesTheCurrentPeriodAndItsTablesFloor() => AfterPushedOrdersSyncAsync(async () =>
    {
        // A period from 00:00:00 to 23:59:59 is current at nearly any time the test runs.
        await ExecuteAsync("INSERT INTO `bi_business_timespan` (`id`, `business_timespan_id`, `business_timespan_name`, `start_time`, `end_time`, `is_enabled`, `status_code`) " +
                           "VALUES (@id, @id, 'Test scan period', '00:00:00', '23:59:59', 1, 1)", ("@id", ScanPeriodId));
        // WX7801's table A2 in the shop, on the fixture's floor
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'A2', 'A2', 4, 9200, 1, 1)", ("@id", ScanTableId), ("@floor", FloorId));
        // Cleared so the period and table inserted above are read from the database instead of
        // from earlier cached data.
        DataCache.Instance.ClearAll();
        try
        {
            // The order is picked by WctOrderRowId from page 1 of the waiting orders. Single
            // throws if it is missing or listed twice.
            var waiting = (await new OrderBusiness().GetWctOrders(1)).RList.Single(t => t.Id == WctOrderRowId);
            await ConsumptionService.BeginImportWctOrder(JsonConvert.DeserializeObject<WctOrderDataModel>(waiting.OrderData), StaffId, "Service test");
            var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_wct_order` WHERE `id` = @id", ("@id", WctOrderRowId)));
            Track(consumptionId);
            await ExecuteAsync("UPDATE `pos_order` SET `is_clear_table` = 1 WHERE `consumption_id` = @id", ("@id", consumptionId));

            // The expected period is whatever the cache reports as current, not ScanPeriodId, so
            // the test also holds if another enabled period matches. `floor_ids` is stored as
            // text, hence FloorId.ToString().
            Assert.Equal((DataCache.Instance.GetCurrentBusinessTimespan().BusinessTimespanId, FloorId.ToString()),
                (Convert.ToInt64(await ScalarAsync("SELECT `business_timespan_id` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId))),
                 (string)await ScalarAsync("SELECT `floor_ids` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId))));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_business_timespan` WHERE `id` = @id", ("@id", ScanPeriodId));
            await ExecuteAsync("DELETE FROM `bi_dining_table` WHERE `dining_table_id` = @id", ("@id", ScanTableId));
            DataCache.Instance.ClearAll();
        }
    });
}
