/*
 * Runs the POS's page jobs in-process against the fixture's database and holds the setup the whole
 * partial class shares. InitializeAsync performs the POS start-up once per process behind a
 * semaphore, after which ServiceContext reports PosContext as the signed-in staff and terminal.
 * Tests open bills either per device as snack bills or on tables through OpenTableWithDishAsync,
 * which inserts a table row, opens an order and puts the Noodles dish at 12.5 in the cart. Every
 * bill is tracked for the fixture, every table inserted is deleted in DisposeAsync, and assertions
 * read the resulting rows back by SQL.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using Newtonsoft.Json;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The POS's page jobs, one test a job, through the business members its pages call, in this
/// process on the fixture's database and shop (the POS window itself runs on Windows only).
/// </summary>
[Collection(ServiceCollection.Name)]
public partial class PosBusinessJobTests : IAsyncLifetime
{
    // the POS's client id and device serials: the fixture removes their snowflake rows at the end
    private const string ClientId = DevicePrefix + "pos";
    /// <summary>
    /// Passed to CreatePOSSnackSettle and used as DeviceId in PosContext.
    /// </summary>
    private const long TerminalId = 990000000000171;
    // a table of this class's own for each test that opens one (the fixture's five belong to the handheld's tests)
    private const long HandoverTable = 990000000000161, PrintTable = 990000000000162, ClearingTable = 990000000000163;

    /// <summary>
    /// Static so one lock and one flag serve every test instance, and the start-up runs once
    /// however many instances are created.
    /// </summary>
    private static readonly SemaphoreSlim InitLock = new(1, 1);
    private static bool _initialised;
    // what the POS's login sets: the signed-in staff member and this terminal
    private static readonly ServiceContext PosContext = new()
    {
        User = new LoginInfo { StaffId = StaffId, DisplayName = "Service test", UserName = StaffSerial, LoginName = StaffSerial, IsSupperAdmin = true },
        RequestTerminal = new DefaultRequestTerminal { Code = ClientId, DeviceId = TerminalId, Name = "Test POS", TerminalType = TerminalType.POS }
    };
    /// <summary>
    /// The one dish in every cart: a single default spec priced 12.5, the amount the cash and
    /// handover tests expect.
    /// </summary>
    private static readonly DishPriceModel Noodles = new()
    {
        Dish = new DishModel { DishId = 990000000000131, DishName = "Test noodles", DishSerial = "TN1", IsEnable = 1 },
        Specs = new List<DishSpecModel> { new() { SpecId = 990000000000132, SpecName = "Bowl", OriginPrice = 12.5m, IsDefault = true } }
    };

    private readonly ServiceFixture _service;
    /// <summary>
    /// Tables this instance inserted, deleted in DisposeAsync.
    /// </summary>
    private readonly List<long> _tables = new();

    public PosBusinessJobTests(ServiceFixture service) => _service = service;

    /// <summary>The POS's start-up steps: engine ids, database from settings/database.config, snowflake worker, login context.</summary>
    public async Task InitializeAsync()
    {
        await InitLock.WaitAsync();
        try
        {
            // The flag is checked inside the lock, so a caller that waited returns without
            // repeating the steps.
            if (_initialised) return;
            BusinessLogicBiz.SetAppGlobalFunc();
            // The connection string is saved to the settings before Init, which the summary says
            // takes the database from there.
            await DbConnectHelper.SaveSettingConnectionString(ConnectionString);
            await DbConnectHelper.Init();
            new SystemService().InitSnowFlake(ClientType.PosClient, ClientId);
            ServiceContext.ExternalGetter = () => PosContext;
            _initialised = true;
        }
        finally
        {
            // Released in finally; if a step throws, the flag stays false and the next test runs
            // the start-up again.
            InitLock.Release();
        }
    }

    public async Task DisposeAsync()
    {
        // Only this instance's tables are deleted; the bills on them go through Track.
        foreach (var id in _tables) await ExecuteAsync("DELETE FROM `bi_dining_table` WHERE `dining_table_id` = @id", ("@id", id));
        // the snack page saves the run mode under this device's serial
        await ExecuteAsync("DELETE FROM `pos_local_config` WHERE `device_sn` = @sn", ("@sn", WindowsHelper.GetDeviceSn()));
    }

    private void Track(long consumptionId) => _service.Track(consumptionId);

    /// <summary>
    /// The two flags turn on the kitchen and table prints that the print test checks.
    /// </summary>
    private static OrderDishParam SaveParam(bool printKitBill = false, bool printTableBill = false) => new()
    {
        CheckSaleout = true, IsCrossDish = true, OperatorId = StaffId, OperatorName = "Service test",
        IsOrderDish = true, PrintKitBill = printKitBill, PrintTableBill = printTableBill
    };

    /// <summary>
    /// One line of Noodles at the given count, built by OrderOneDish with null as its second
    /// argument.
    /// </summary>
    private static List<OrderItemData> Dish(decimal count) => new() { BusinessLogicBiz.OrderOneDish(Noodles, null, count) };

    /// <summary>A new table on the fixture's floor opened as the table page does, with one dish (or the given dishes) in the cart.</summary>
    private async Task<ConsumptionService> OpenTableWithDishAsync(long tableId, List<OrderItemData> dishes = null)
    {
        // The serial is TP plus the last three digits of the id, e.g. 990000000000161 % 1000 gives
        // TP161; table_name takes the same value.
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, @serial, @serial, 4, 9100, 1, 1)", ("@id", tableId), ("@floor", FloorId), ("@serial", "TP" + tableId % 1000));
        _tables.Add(tableId);
        // Opens the table as the table page does; only the order id comes back, so the bill id is
        // read from pos_order.
        var orderId = await OrderService.AddOrderBySingle(new AddOrderVModel
        {
            TableId = tableId, PeopleNum = 2, CreateBy = StaffId, BanquetNum = 1,
            OrderSource = OrderSourceType.开台, PropertyType = OrderPropertyType.堂食, OrderType = OrderType.普通订单
        });
        var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_order` WHERE `id` = @id", ("@id", orderId)));
        Track(consumptionId);
        // The service is loaded back from the stored bill before dishes are added.
        var service = await ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionId);
        await service.AddToShopCart(dishes ?? Dish(1));
        return service;
    }

    /// <summary>
    /// Reads the cash payment pattern row each time it is needed; every CashPay gets it.
    /// </summary>
    private static Task<BiPaymentPatternInfo> CashAsync() =>
        DbConnectHelper.Db.Queryable<BiPaymentPatternInfo>().Where(t => t.PaymentPatternId == CashPatternId).FirstAsync();

    private static async Task<int> StatusAsync(long consumptionId) =>
        Convert.ToInt32(await ScalarAsync("SELECT `consumption_status` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId)));

    [Fact]
    public async Task CashPayDuringAnOpenShift_CountsInTheHandoverResult()
    {
        // Signing in opens the shift that GetCurrentHandoverAsync then returns.
        await _service.SignInAsync(); // the shift is open
        var handover = await HandoverService.GetCurrentHandoverAsync();
        // The totals before the pay are kept so only the difference is checked and other tests'
        // pays do not count.
        var before = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);
        var bill = await OpenTableWithDishAsync(HandoverTable);
        await bill.StandartSaveOrder(SaveParam(), null);

        // the whole amount due, paid with 20 in cash: 7.50 change goes back to the customer
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, PaidAmount = 20m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        var after = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);

        // The shift counts the 12.5 due, not the 20 handed over.
        Assert.Equal(12.5m, after.TotalCashFee - before.TotalCashFee);
        Assert.Equal(12.5m, after.TotalOperatorFee - before.TotalOperatorFee);
    }

    [Fact]
    public async Task SnackBillSavedWithoutANewOrder_ComesBackToTheSameDevice()
    {
        const string device = DevicePrefix + "pos-snack";
        var snack = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        var consumptionId = snack.OrderLogic.Consumption.Id;
        Track(consumptionId);
        await snack.AddToShopCart(Dish(1));

        // The false is the without-a-new-order case of the test name; after it the device is given
        // the same bill back.
        await snack.SaveSnackOrder(SaveParam(printKitBill: true), false);
        var next = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        Track(next.OrderLogic.Consumption.Id);

        Assert.Equal((int)DiningOrderStatus.SnackOrdered, await StatusAsync(consumptionId));
        Assert.Equal(consumptionId, next.OrderLogic.Consumption.Id);
    }

    [Fact]
    public async Task TableOrderSavedWithThePrintSwitches_WritesTheDishBill()
    {
        var bill = await OpenTableWithDishAsync(PrintTable);
        var orderId = bill.OrderLogic.MainOrder.Order.Id;

        // Both print switches are on, but only GoodTick rows are counted: one row for the order.
        await bill.StandartSaveOrder(SaveParam(printKitBill: true, printTableBill: true), null);

        // 菜品单每张订单一张；厨打单由 MPosJobTests.SnackCart_SubmitOrder_WritesTheDishes 查
        Assert.Equal(1L, Convert.ToInt64(await ScalarAsync(
            "SELECT COUNT(*) FROM `pos_print_order_record` WHERE `order_id` = @id AND `print_ticket_type` = @type", ("@id", orderId), ("@type", (int)PrintTicketType.GoodTick))));
    }

    [Fact]
    public async Task ClearTable_RefusesAnUnpaidBill_AndMovesAPaidOneToLeftTable()
    {
        var bill = await OpenTableWithDishAsync(ClearingTable);
        var consumptionId = bill.OrderLogic.Consumption.Id;
        await bill.StandartSaveOrder(SaveParam(), null);

        // Clearing is tried on a service freshly loaded from the stored bill and must throw while
        // the bill is unpaid.
        var refused = await Assert.ThrowsAsync<MessageException>(async () =>
            await (await ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionId)).ClearTable());
        // TotalObligationAmount is recomputed from the saved order before it is used as the amount
        // paid.
        bill.OrderLogic.CalcConsumptionAmount();
        // No PaidAmount here: only the amount due is given.
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // A second freshly loaded service sees the checked-out bill, and clearing now goes
        // through.
        await (await ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionId)).ClearTable();

        Assert.Equal("订单未结账，不能清台", refused.Message);
        Assert.Equal((int)DiningOrderStatus.ClearPaid, await StatusAsync(consumptionId));
        // MIN over the bill's orders with order_status 100 is 1 only when every one of them is
        // marked cleared.
        Assert.Equal(1, Convert.ToInt32(await ScalarAsync(
            "SELECT MIN(`is_clear_table`) FROM `pos_order` WHERE `consumption_id` = @id AND `order_status` = 100", ("@id", consumptionId))));
    }

    [Fact]
    public async Task ManualWctAccept_MarksTheOrderAccepted_AndASecondAcceptIsRefused()
    {
        const long rowId = 990000000000181, wctOrderId = 990000000000182;
        var data = new WctOrderDataModel
        {
            WctOrderId = wctOrderId, SerialNumber = "TW1", OrderTime = DateTime.Now, OrderSource = OrderSourceType.POS, IsNewOrder = 1,
            Order = new OrderData { PeopleNum = 2, ShopCode = ShopCode }, OrderDishes = Dish(1)
        };
        // a pending (1) order as the cloud hands it over
        await ExecuteAsync("INSERT INTO `pos_wct_order` (`id`, `online_data_id`, `wct_order_id`, `order_data`, `local_order_id`, `consumption_id`, `wct_order_serial`, " +
                           "`order_amount`, `business_date`, `order_property`, `data_type`, `status`, `order_time`, `is_new_order`, `status_code`) " +
                           "VALUES (@id, @id, @wct, @data, 0, 0, 'TW1', 12.5, CURDATE(), 1, 1, 1, NOW(), 1, 1)",
            ("@id", rowId), ("@wct", wctOrderId), ("@data", JsonConvert.SerializeObject(data)));
        try
        {
            // An empty string from the import means it was accepted; the bill it made is found
            // through the row's consumption_id.
            var first = await ConsumptionService.BeginImportWctOrder(data, StaffId, "Service test");
            var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_wct_order` WHERE `id` = @id", ("@id", rowId)));
            Track(consumptionId);
            // The same data imported again must be answered with a message instead of a second
            // bill.
            var second = await ConsumptionService.BeginImportWctOrder(data, StaffId, "Service test");

            Assert.Equal(string.Empty, first);
            Assert.True(consumptionId > 0);
            Assert.Equal(2, Convert.ToInt32(await ScalarAsync("SELECT `status` FROM `pos_wct_order` WHERE `id` = @id", ("@id", rowId))));
            Assert.Equal("订单已导入", second);
        }
        finally
        {
            // The hand-written row is removed even when an assert fails.
            await ExecuteAsync("DELETE FROM `pos_wct_order` WHERE `id` = @id", ("@id", rowId));
        }
    }
}
