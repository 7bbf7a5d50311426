/*
 * Drives the order page's dish and bill operations against the test database in two ways: by
 * rendering the page with bUnit and clicking its dish rows, its 更多 menu and its dialogs, or by
 * calling ConsumptionService members directly. Each test uses its own table id from the constants
 * below, so no two tests share a bill. Most tests save the order with StandartSaveOrder before
 * operating on it, then read the outcome back with SQL through the column and print-record
 * helpers. Where a click returns only after its dialog closes, the click is started without being
 * awaited, and the test waits on the dialog's markup with WaitForAssertion.
 */
using Bunit;
using Bunit.Rendering;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.POS.Cores;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The order page's dish and bill operations (催菜, 加急, 改价, 单品折扣, quantity, 抹零, 免单, 预结, 退菜, tickets, coupons):
/// on the page as the table page opens it, or through the business members the page calls.
/// </summary>
public partial class PosBusinessJobTests
{
    // tables of these tests' own
    private const long RemindAllTable = 990000000000231, RemindOneTable = 990000000000232, UrgentTable = 990000000000233, PriceTable = 990000000000234,
        DiscountTable = 990000000000235, QuantityTable = 990000000000236, RoundOffTable = 990000000000237, FreeOrderTable = 990000000000238,
        PreSettleTable = 990000000000239, ReturnTable = 990000000000240, RevokedPayTable = 990000000000241, CouponTable = 990000000000242,
        ConsumeBillTable = 990000000000243, PromoTotalTable = 990000000000244, ReprintTable = 990000000003604;

    /// <summary>A table with the test dishes (Test noodles and Test rice, of the type Test dishes) ordered, as the page orders them.</summary>
    private async Task<ConsumptionService> OrderedTestDishesAsync(long tableId)
    {
        // Orders one of each dish of the test dish type, quantity 1 each, building the list that
        // opens the table.
        var dishes = BusinessLogicBiz.FindDishPriceViewList().Where(t => t.Dish.DishTypeId == DishTypeId).Select(t => BusinessLogicBiz.OrderOneDish(t, null, 1)).ToList();
        var bill = await OpenTableWithDishAsync(tableId, dishes);
        // Saving writes the pos_order_dish rows that DishColumnAsync reads, and the reminder and
        // urgent tests operate on these saved dishes.
        await bill.StandartSaveOrder(SaveParam(), null);
        return bill;
    }

    /// <summary>
    /// The column name is interpolated straight into the SQL, so callers pass only fixed column
    /// names. The row is matched by the bill's consumption id and the dish name, and only rows with
    /// status_code 1 are read.
    /// </summary>
    private static Task<object> DishColumnAsync(ConsumptionService bill, string dishName, string column) =>
        ScalarAsync($"SELECT `{column}` FROM `pos_order_dish` WHERE `consumption_id` = @id AND `item_name` = @name AND `status_code` = 1",
            ("@id", bill.OrderLogic.Consumption.Id), ("@name", dishName));

    /// <summary>
    /// Reads one column of the bill's pos_consumption row, where the bill-level totals and counters
    /// are compared.
    /// </summary>
    private static Task<object> ConsumptionColumnAsync(ConsumptionService bill, string column) =>
        ScalarAsync($"SELECT `{column}` FROM `pos_consumption` WHERE `id` = @id", ("@id", bill.OrderLogic.Consumption.Id));

    /// <summary>The bill's print records of the type (a kitchen ticket names the order only).</summary>
    private static async Task<long> PrintRecordsAsync(ConsumptionService bill, PrintTicketType type) =>
        Convert.ToInt64(await ScalarAsync("SELECT COUNT(*) FROM `pos_print_order_record` WHERE (`serial_number` = @serial OR `order_id` = @order) AND `print_ticket_type` = @type",
            ("@serial", bill.OrderLogic.Consumption.SerialNumber), ("@order", bill.OrderLogic.MainOrder.Order.Id), ("@type", (int)type)));

    /// <summary>Selects the dish on the page, then clicks the operation of the page's 更多 menu.</summary>
    private static async Task DishOperationAsync(IRenderedComponent<ContainerFragment> root, string dishName, string operation)
    {
        // With a null name no dish is selected, so a whole-bill operation such as 整单催菜 runs on the
        // bill as it stands. Otherwise the first dish row whose text contains the name is clicked.
        if (dishName != null) await root.InvokeAsync(() => root.FindAll(".dish").First(d => d.TextContent.Contains(dishName)).ClickAsync(new MouseEventArgs()));
        await root.InvokeAsync(() => root.Find(".func-more").ClickAsync(new MouseEventArgs()));
        // The menu items render only after the 更多 click, so the helper waits until the named item
        // exists; clicking earlier would find no element.
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".shortcut__item"), t => t.TextContent.Trim() == operation));
        // The click's task completes only when the operation finishes, including any dialog it
        // opens. It is bounded at 30 seconds, so a dialog left open fails the test with a timeout
        // instead of hanging it.
        await root.InvokeAsync(() => root.FindAll(".shortcut__item").First(t => t.TextContent.Trim() == operation).ClickAsync(new MouseEventArgs())).WaitAsync(TimeSpan.FromSeconds(30));
    }

    [Fact]
    public Task RemindingTheWholeBill_ListsItsDishesByType_AndRemindsTheChosenOnes() => WithDishesAsync(async () =>
    {
        var bill = await OrderedTestDishesAsync(RemindAllTable);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        // Disposing the context at the end of the test tears down the rendered page.
        await using var __ = context;

        // the operation returns when its dialog closes
        var reminded = DishOperationAsync(root, null, "整单催菜");
        // The dialog lists the waiting dishes under their type, so seeing the type name shows that
        // the dish list has rendered.
        root.WaitForAssertion(() => Assert.Contains("Test dishes", root.Find("[data-flag=SelectWaitCallItemsDialog]").TextContent));
        // Only the first checkbox in the dialog is ticked. The assertion expects both dishes to be
        // reminded, so that box must cover the whole type.
        await root.InvokeAsync(() => root.Find("[data-flag=SelectWaitCallItemsDialog] input[type=checkbox]").Click());
        await root.InvokeAsync(() => root.FindAll("[data-flag=SelectWaitCallItemsDialog] button").First(b => b.TextContent.Trim() == "确定").Click());
        await reminded.WaitAsync(TimeSpan.FromSeconds(30));

        // Each dish's remind_count must be exactly 1: one reminder each, and neither counted
        // twice.
        Assert.Equal((1, 1), (Convert.ToInt32(await DishColumnAsync(bill, "Test noodles", "remind_count")), Convert.ToInt32(await DishColumnAsync(bill, "Test rice", "remind_count"))));
    });

    [Fact]
    public Task RemindingADish_RemindsOnlyThatDish() => WithDishesAsync(async () =>
    {
        var bill = await OrderedTestDishesAsync(RemindOneTable);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        await using var __ = context;

        await DishOperationAsync(root, "Test rice", "催菜");

        // (1, 0) means the selected Test rice has one reminder and Test noodles has none, so the
        // reminder reached only the chosen dish.
        Assert.Equal((1, 0), (Convert.ToInt32(await DishColumnAsync(bill, "Test rice", "remind_count")), Convert.ToInt32(await DishColumnAsync(bill, "Test noodles", "remind_count"))));
    });

    [Fact]
    public Task Urgent_TurnsTheDishUrgent_AndAgainBack() => WithDishesAsync(async () =>
    {
        var bill = await OrderedTestDishesAsync(UrgentTable);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        await using var __ = context;

        await DishOperationAsync(root, "Test rice", "加急");
        // is_urgent is read between the two clicks, because the second 加急 click is expected to
        // turn it back to 0.
        var urgent = Convert.ToInt32(await DishColumnAsync(bill, "Test rice", "is_urgent"));
        await DishOperationAsync(root, "Test rice", "加急");

        Assert.Equal((1, 0), (urgent, Convert.ToInt32(await DishColumnAsync(bill, "Test rice", "is_urgent"))));
    });

    [Fact]
    public Task ChangingADishesPrice_OpensThePriceDialog() => WithDishesAsync(async () =>
    {
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        var bill = await OrderedTestDishesAsync(PriceTable);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        await using var __ = context;

        // the operation returns when its dialog closes
        _ = DishOperationAsync(root, "Test rice", "改价");

        // No price is entered; the test passes once the price dialog shows the selected dish's
        // name.
        root.WaitForAssertion(() => Assert.Contains("Test rice", root.Find("[data-flag=ChangeDishPriceDialog]").TextContent));
    });

    [Fact]
    public async Task ItemDiscount_LowersTheDishRowAndTheBill()
    {
        // Without a dish list, the bill holds the single dish whose row the assertions read as
        // Test noodles.
        var bill = await OpenTableWithDishAsync(DiscountTable);
        await bill.StandartSaveOrder(SaveParam(), null);

        // With Type Discount, DiscountOrAmount is read as a 折 rate, so 8 keeps 80% of the price.
        // GroupUniFlags limits the discount to the first order item.
        await bill.SetItemManualDiscount(new ManualItemDiscountParamVModel
        {
            Type = ManualItemDiscountParamVModel.DiscountType.Discount, DiscountOrAmount = 8, GroupUniFlags = { bill.OrderLogic.OrderItems[0].GroupUniFlag },
            OperatorId = StaffId, OperatorName = "Service test", ReasonName = "test"
        });

        // 12.50 at 8折: 2.50 off the bowl
        Assert.Equal((10m, 2.5m, 10m), (Convert.ToDecimal(await DishColumnAsync(bill, "Test noodles", "item_actual_amount")),
            Convert.ToDecimal(await DishColumnAsync(bill, "Test noodles", "item_promo_amount")), Convert.ToDecimal(await ConsumptionColumnAsync(bill, "item_actual_amount"))));
    }

    [Fact]
    public async Task APlainDishesQuantity_OpensTheNumberDialog()
    {
        // Unlike most tests, the order is not saved here, so the stepper is checked on a freshly
        // ordered row.
        var bill = await OpenTableWithDishAsync(QuantityTable);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        await using var __ = context;

        await root.InvokeAsync(() => root.Find(".dish").ClickAsync(new MouseEventArgs()));
        // The stepper becomes enabled once a dish is selected, so the test waits for its number to
        // lose the disabled class before checking + and -.
        root.WaitForAssertion(() => Assert.DoesNotContain("disabled", root.Find(".b-shortcut-stepper__num").ClassName));
        // a plain dish steps by its + and - as well
        Assert.DoesNotContain("disabled", root.Find(".b-shortcut-stepper__plus").ClassName + root.Find(".b-shortcut-stepper__minus").ClassName);
        // The click on the number is not awaited, because it completes only when the 修改数量 dialog
        // it opens is closed.
        _ = root.InvokeAsync(() => root.Find(".b-shortcut-stepper__num").ClickAsync(new MouseEventArgs()));

        root.WaitForAssertion(() => Assert.Contains("修改数量", root.Markup));
    }

    [Fact]
    public async Task RoundOff_LeavesTheSettleViewsDishOperationsWorking()
    {
        var bill = await OpenTableWithDishAsync(RoundOffTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // The 0.50 round-off goes on before the 8折 item discount, so 抹零 comes first among the
        // bill's promos when the page renders.
        await bill.ManualRoundoff(new ManualRoundoffParamVModel { Amount = 0.5m, OperatorId = StaffId, OperatorName = "Service test" });
        await bill.SetItemManualDiscount(new ManualItemDiscountParamVModel
        {
            Type = ManualItemDiscountParamVModel.DiscountType.Discount, DiscountOrAmount = 8, GroupUniFlags = { bill.OrderLogic.OrderItems[0].GroupUniFlag },
            OperatorId = StaffId, OperatorName = "Service test", ReasonName = "test"
        });
        var (context, root, _) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;

        // the settle view's operations follow the selected dish, among the bill's promos (抹零 first): a discounted dish offers 取消折扣
        await root.InvokeAsync(() => root.Find(".dish").ClickAsync(new MouseEventArgs()));
        await root.InvokeAsync(() => root.Find(".func-more").ClickAsync(new MouseEventArgs()));

        // Seeing 取消折扣 shows the menu is following the selected discounted dish and not the
        // round-off listed first.
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".shortcut__item"), t => t.TextContent.Trim() == "取消折扣"));
    }

    [Fact]
    public async Task RoundOff_CountsInTheBillsPromoTotal()
    {
        var bill = await OpenTableWithDishAsync(PromoTotalTable);
        await bill.StandartSaveOrder(SaveParam(), null);

        await bill.ManualRoundoff(new ManualRoundoffParamVModel { Amount = 0.5m, OperatorId = StaffId, OperatorName = "Service test" });

        // total_promo_amount_exclude_other must equal exactly the 0.50 round-off, since no other
        // promo is on this bill.
        Assert.Equal(0.5m, Convert.ToDecimal(await ConsumptionColumnAsync(bill, "total_promo_amount_exclude_other")));
    }

    [Fact]
    public async Task FreeOrder_LeavesTheClosedBill()
    {
        // Logs in the test staff before the page opens. The assertion below compares the 免单 row's
        // auth_name with LocalData.AuthStaffName.
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        var bill = await OpenTableWithDishAsync(FreeOrderTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        var (context, root, closed) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;

        // a click returns when the dialog it opens closes
        root.WaitForAssertion(() => Assert.NotNull(Button(root, "免单")));
        _ = root.InvokeAsync(() => Button(root, "免单").ClickAsync(new MouseEventArgs()));
        // The reason list has to render 自定义理由 before it can be clicked. Last is used because an
        // outer div can share the same trimmed text, and in document order the innermost div comes
        // last.
        root.WaitForAssertion(() => Assert.NotNull(root.FindAll("div").FirstOrDefault(d => d.TextContent.Trim() == "自定义理由")));
        await root.InvokeAsync(() => root.FindAll("div").Last(d => d.TextContent.Trim() == "自定义理由").ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.NotEmpty(root.FindAll(".m-modal .dallalin-input__input")));
        // The custom reason goes into the modal's last input; the assertion reads it back from the
        // 免单 row's reason column.
        root.FindAll(".m-modal .dallalin-input__input").Last().Change("test");
        await root.InvokeAsync(() => root.FindAll("button, div").Last(d => d.TextContent.Trim() == "确定").ClickAsync(new MouseEventArgs()));
        // The 免单并结账 click is not awaited, because its confirm dialog stays open until 确认 is
        // clicked on the next line.
        _ = root.InvokeAsync(() => Button(root, "免单并结账").ClickAsync(new MouseEventArgs()));
        await ClickAsync(root, "确认");

        // Waits up to 30 seconds for the page's closed task before the database is read.
        await closed.WaitAsync(TimeSpan.FromSeconds(30));
        // the bill is closed, its 免单 row keeping the reason and who authorised it
        Assert.Equal(((int)DiningOrderStatus.ClearPaid, "test", LocalData.AuthStaffName), (await StatusAsync(bill.OrderLogic.Consumption.Id),
            (string)await ScalarAsync("SELECT `reason` FROM `pos_consumption_promo` WHERE `consumption_id` = @id AND `promo_code` = 16 AND `status_code` = 1", ("@id", bill.OrderLogic.Consumption.Id)),
            (string)await ScalarAsync("SELECT `auth_name` FROM `pos_consumption_promo` WHERE `consumption_id` = @id AND `promo_code` = 16 AND `status_code` = 1", ("@id", bill.OrderLogic.Consumption.Id))));
        // An empty AuthStaffName could match an empty auth_name column, so it must be non-empty
        // for the check above to mean anything.
        Assert.NotEmpty(LocalData.AuthStaffName);
    }

    [Fact]
    public async Task PreSettle_PrintsThePreSettleBill_AndCountsIt()
    {
        var bill = await OpenTableWithDishAsync(PreSettleTable);
        await bill.StandartSaveOrder(SaveParam(), null);

        // A single pre-settle must produce exactly one PreCheckout print record and a
        // pre_bill_count of 1.
        await bill.OrderPreSettle(new OrderPreSettleParam { OperatorId = StaffId, OperatorName = "Service test" });

        Assert.Equal((1L, 1), (await PrintRecordsAsync(bill, PrintTicketType.PreCheckout), Convert.ToInt32(await ConsumptionColumnAsync(bill, "pre_bill_count"))));
    }

    [Fact]
    public async Task ReturningADishWithTheKitchenSwitch_PrintsAReturnTicket()
    {
        var bill = await OpenTableWithDishAsync(ReturnTable);
        await bill.StandartSaveOrder(SaveParam(), null);

        // Returns one unit of the first item, keyed by its id; with PrintKitBill true, one
        // DishBack1 record is expected.
        await bill.ReturnOrderItem(new ReturnOrderItemParamVModel { ItemIdNumMaps = { [bill.OrderLogic.OrderItems[0].Id] = 1 }, PrintKitBill = true, OperatorId = StaffId, OperatorName = "Service test" });

        Assert.Equal(1L, await PrintRecordsAsync(bill, PrintTicketType.DishBack1));
    }

    [Fact]
    public async Task SettlementTicketAfterARevokedPay_ListsOnlyTheLivePay()
    {
        var bill = await OpenTableWithDishAsync(RevokedPayTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // Pays 5.00 in cash, revokes it, then pays the full 12.50, so only the second payment is
        // live at checkout.
        await bill.CashPay(new CashPayParamVModel { Amount = 5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        // Pays[0] is the 5.00 payment, the only one on the bill at this point.
        await bill.RevokeCashPay(new RevokePayParamVModel { PayId = bill.OrderLogic.Pays[0].Pay.Id, OperatorId = StaffId, OperatorName = "Service test" });
        await bill.CashPay(new CashPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());

        // With PrintSettleBill true, checkout writes the Checkout print record whose content is
        // read below.
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test", PrintSettleBill = true });

        // The content is searched for the quoted string "5.00", the form an amount takes in it, so
        // the revoked payment must not be listed.
        var content = (string)await ScalarAsync("SELECT `print_content` FROM `pos_print_order_record` WHERE `serial_number` = @serial AND `print_ticket_type` = @type",
            ("@serial", bill.OrderLogic.Consumption.SerialNumber), ("@type", (int)PrintTicketType.Checkout));
        // the pay of 12.50 only, not the revoked 5.00
        Assert.DoesNotContain("\"5.00\"", content);
    }

    [Fact]
    public async Task SettlementTicketReprintedFromTheOrderCentre_NamesTheShopAndTheOperator()
    {
        // The bill is already checked out, so the reprint runs on a finished bill, as it would
        // from the order centre.
        var bill = await CheckedOutTableBillAsync(ReprintTable);

        // 订单's 补打 › 结账单 (ShopOrderPage.OnRePrint): the bill and its order, naming neither the shop nor the operator
        var printService = new PrintService();
        await printService.AddTicketPrintTask(new PrintOrderModel { Logic = bill.OrderLogic, OrderModel = bill.OrderLogic.Orders[0] }, PrintTicketType.Checkout, true, "补打");
        // BatchSaveRecord runs after the task is added, so the record exists before the query
        // below looks for it with is_manual_repair 1.
        await printService.BatchSaveRecord();

        var content = (string)await ScalarAsync("SELECT `print_content` FROM `pos_print_order_record` WHERE `serial_number` = @serial AND `print_ticket_type` = @type AND `is_manual_repair` = 1",
            ("@serial", bill.OrderLogic.Consumption.SerialNumber), ("@type", (int)PrintTicketType.Checkout));
        // The reprinted ticket must carry the shop name and the 操作员 label, even though the model
        // passed in names neither.
        Assert.Contains(ShopConfig.Instance.ShopName, content);
        Assert.Contains("操作员", content);
    }

    [Fact]
    public async Task ScanningTheStandInsCoupon_UsesItOnTheBill()
    {
        // the POS finds the cloud stand-in in settings/appconfig.json beside it
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        // Writes the config file that the POS reads for its API and MQTT hosts, pointing both at a
        // local service, before the bill is opened.
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
        var bill = await OpenTableWithDishAsync(CouponTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        var (context, root, _) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;

        // a click returns when the dialog it opens closes: the scan dialog, then the coupon's
        root.WaitForAssertion(() => Assert.NotNull(Button(root, "扫优惠券")));
        _ = root.InvokeAsync(() => Button(root, "扫优惠券").ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.NotNull(root.Find("[data-flag=ScanCouponPayDialog] input")));
        // The code is typed into the scan dialog's input and submitted with its last 确定 button;
        // neither click is awaited, because each returns only when its dialog closes.
        root.Find("[data-flag=ScanCouponPayDialog] input").Change("202600000000009102");
        _ = root.InvokeAsync(() => root.FindAll("[data-flag=ScanCouponPayDialog] button").Last(b => b.TextContent.Trim() == "确定").ClickAsync(new MouseEventArgs()));
        // The coupon's dialog appears only after the code has been looked up, so this wait is
        // raised to 30 seconds.
        root.WaitForAssertion(() => Assert.NotNull(Button(root, "确定核销")), TimeSpan.FromSeconds(30));
        _ = root.InvokeAsync(() => Button(root, "确定核销").ClickAsync(new MouseEventArgs()));

        // 全场9折券 on 12.50: 1.25 off, once the coupon dialog has used it
        async Task<decimal> CouponPromo() => Convert.ToDecimal(await ScalarAsync("SELECT IFNULL(SUM(`total_promo_amount`), 0) FROM `pos_consumption_promo` " +
            "WHERE `consumption_id` = @id AND `coupon_id` = 9102 AND `status_code` = 1", ("@id", bill.OrderLogic.Consumption.Id)));
        // Polls every 500 ms, up to 60 times (30 seconds), until the coupon's promo rows sum to
        // non-zero, because the 确定核销 click was not awaited.
        for (var i = 0; i < 60 && await CouponPromo() == 0; i++) await Task.Delay(500);
        Assert.Equal(1.25m, await CouponPromo());
    }

    [Fact]
    public async Task PrintingTheConsumptionBill_PrintsTheConsumeSlip()
    {
        var bill = await OpenTableWithDishAsync(ConsumeBillTable);
        await bill.StandartSaveOrder(SaveParam(), null);

        // Printing the consumption bill for the saved order must write exactly one Consume print
        // record.
        await bill.PrintPrepareAmountBill();

        Assert.Equal(1L, await PrintRecordsAsync(bill, PrintTicketType.Consume));
    }
}
