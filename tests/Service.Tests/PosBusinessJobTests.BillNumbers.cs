/*
 * Checks what a new bill gets when it is opened: its flow number, and the floor and service period
 * names stored on its consumption. The first test edits the in-memory online config and resets the
 * serial counter, opens a table, renders the tables page, and compares pos_order.flow_no with the
 * table card's amount cell. The second inserts its own period and table rows, then adds an order
 * through OrderService and reads the names back from pos_consumption. Both tests clear DataCache
 * in finally.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Restaurant;
using Bunit;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// A new bill's numbers and places: its flow number from 流水号设置, shown on its table card (桌台卡片 显示流水号), and its floor and
/// service period, which the reports' 区域分布 and 餐段分布 count.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// FlowNoTable is the table the first test opens, and its card is found by the text TP186.
    /// PeriodTable and PeriodId are the table and period rows the second test inserts.
    /// </summary>
    private const long FlowNoTable = 990000000000186, PeriodTable = 990000000000187, PeriodId = 990000000000188;

    [Fact]
    public async Task FixedFlowNumbers_GiveTheNextBillTheRangeStart_ShownOnItsTableCard()
    {
        // The range is set to 500 to 999, and the counter is reset to 0 just below. Since 0 lies
        // below the range, the first number drawn is expected to be the range start, 500, not 1.
        var config = DataCache.Instance.OnlineConfig;
        (config.SerialNumberType, config.SerialNumberRangeMin, config.SerialNumberRangeMax, config.TableCardAmountFloorShow, config.OrderingMode) = (1, 500, 999, 3, 3);
        // today's flow counter below the range, as before the setting was saved (the fixture puts it back)
        await ExecuteAsync("UPDATE `pos_order_serial_number` SET `last_serial` = 0 WHERE `serial_number_type` = 13");
        try
        {
            // The bill is opened before the page renders, so its flow number is already in
            // pos_order when the assertions run.
            var bill = await OpenTableWithDishAsync(FlowNoTable);
            await _service.SignInAsync(); // the shift is open: the tables page asks for none
            // this device's cards show the bill's amount cell (本设备桌台卡片展示订单金额)
            var local = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            local.IsShowTableCardOrderAmount = true;
            await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), local, nameof(local.IsShowTableCardOrderAmount));
            LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
            await using var context = TableAndSnackPageTests.PosContext();
            var page = context.Render<DiningTablePage>();
            await Task.Run(TableOrderDataManager.ManaulQuery);

            Assert.Equal("500", await ScalarAsync("SELECT `flow_no` FROM `pos_order` WHERE `consumption_id` = @id", ("@id", bill.OrderLogic.Consumption.Id)));
            // The card is picked by its TP186 text, and its amount cell is expected to hold the
            // flow number 500, not a money value. WaitForAssertion retries for up to 20 seconds
            // while the page renders.
            page.WaitForAssertion(() => Assert.Equal("500", page.FindAll(".dining-table").Single(c => c.TextContent.Contains("TP186")).QuerySelector(".dining-table__amount")?.TextContent.Trim()),
                TimeSpan.FromSeconds(20));
        }
        finally
        {
            DataCache.Instance.ClearAll();
        }
    }

    [Fact]
    public async Task OpenedTable_BillCarriesItsFloorAndServicePeriod()
    {
        await ExecuteAsync("INSERT INTO `bi_business_timespan` (`id`, `business_timespan_id`, `business_timespan_name`, `start_time`, `end_time`, `is_enabled`, `status_code`) " +
                           "VALUES (@id, @id, 'Test period', '00:00:00', '00:00:00', 1, 1)", ("@id", PeriodId));
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TP187', 'TP187', 4, 9100, 1, 1)", ("@id", PeriodTable), ("@floor", FloorId));
        _tables.Add(PeriodTable);
        // The cache is cleared after the inserts so that the new table and period are read from
        // the database and not from the cache.
        DataCache.Instance.ClearAll();
        try
        {
            // as the open-table dialog opens it, with the service period chosen there
            var orderId = await OrderService.AddOrderBySingle(new AddOrderVModel
            {
                TableId = PeriodTable, PeopleNum = 2, CreateBy = StaffId, BanquetNum = 1, BusinessTimespanId = PeriodId,
                OrderSource = OrderSourceType.开台, PropertyType = OrderPropertyType.堂食, OrderType = OrderType.普通订单
            });
            var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_order` WHERE `id` = @id", ("@id", orderId)));
            Track(consumptionId);

            // Both names are expected on pos_consumption: Test floor from the FloorId row the
            // table was inserted with, and Test period from the row inserted above.
            Assert.Equal(("Test floor", "Test period"), ((string)await ScalarAsync("SELECT `floor_names` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId)),
                (string)await ScalarAsync("SELECT `business_timespan_name` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId))));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_business_timespan` WHERE `id` = @id", ("@id", PeriodId));
            DataCache.Instance.ClearAll();
        }
    }
}
