/*
 * Runs the handheld (Terminal-Type 6) and e-menu (Terminal-Type 7) jobs against the fixture's
 * seeded shop through CallAsync. Headers come from SignInAsync, which opens a shift unless told
 * not to. Each test drives a short flow, such as open a table with OpenTableAsync, fill a cart,
 * submit and pay. It then checks both the JSON answer and the rows written, read back with
 * ScalarAsync. Each test uses its own table from Tables. Bills made by cart calls are passed to
 * Track.
 */
using System.Text.Json.Nodes;
using DALLALIN.RMS.Common;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The handheld's and the e-menu's jobs, one test a job group, through POST /api of the running
/// service on the fixture's seeded shop (shifts on).
/// </summary>
[Collection(ServiceCollection.Name)]
public class MPosJobTests
{
    private readonly ServiceFixture _service;

    public MPosJobTests(ServiceFixture service) => _service = service;

    /// <summary>
    /// Status 0 is success; on failure the whole answer becomes the assertion message, so the
    /// server's msg shows in the test output.
    /// </summary>
    private static void AssertOk(JsonObject result) => Assert.True((int)result["status"] == 0, result.ToJsonString());

    [Fact]
    public async Task Login_RegistersTheDevice_AndCheckUserLastLoginKeepsTheSession()
    {
        // A device id no other test uses, so the check on bi_terminal's unique_code below finds
        // the terminal this login registered.
        var headers = new Dictionary<string, string>
        {
            ["SessionID"] = DevicePrefix + "login-session", ["DeviceId"] = DevicePrefix + "login", ["Terminal-Type"] = "6"
        };

        var login = await _service.CallAsync("DALLALIN.MPOS.Login", Json(new { UserName = StaffSerial, Password = StaffPassword }), headers: headers);
        var check = await _service.CallAsync("DALLALIN.MPOS.CheckUserLastLogin",
            Json(new { SessionId = headers["SessionID"], StaffSerial }), headers: headers);

        AssertOk(login);
        Assert.Equal(StaffId, (long)login["data"]!["StaffId"]);
        // The terminal id in the answer must match the row found by the device's unique_code.
        var terminalId = await ScalarAsync("SELECT `terminal_id` FROM `bi_terminal` WHERE `unique_code` = @device", ("@device", headers["DeviceId"]));
        Assert.Equal(Convert.ToInt64(terminalId), (long)login["data"]!["TerminalId"]);
        AssertOk(check);
        Assert.Equal(StaffId, (long)check["data"]!["StaffId"]);
    }

    [Fact]
    public async Task JobsWaitForAnOpenShift_OpenHandoverLetsThemRun()
    {
        // Signs in without opening a shift, and then closes any test shift still open, so the
        // first job call meets no open shift.
        var headers = await _service.SignInAsync(openHandover: false);
        await CloseTestHandoversAsync();

        var refused = await _service.CallAsync("DALLALIN.MPOS.FindTableOrderList", "{}", headers: headers);
        var opened = await _service.CallAsync("DALLALIN.MPOS.OpenHandover", Json(new { ReserveFee = 100m }), headers: headers);
        // The new shift id is put into Handover-Id before the retry; without it the second call
        // would be refused like the first.
        var handoverId = (long)opened["data"]!["HandoverId"];
        headers["Handover-Id"] = handoverId.ToString();
        var passed = await _service.CallAsync("DALLALIN.MPOS.FindTableOrderList", "{}", headers: headers);

        Assert.Equal(4, (int)refused["status"]);
        Assert.Equal("当前未开班，请先开班", (string)refused["msg"]);
        AssertOk(opened);
        // The shift must be stored with the reserve fee of 100, still open, and opened by this
        // staff member.
        Assert.Equal(100m, Convert.ToDecimal(await ScalarAsync(
            "SELECT `reserve_fee` FROM `pos_handover` WHERE `id` = @id AND `is_close` = 0 AND `open_handover_operator_id` = @staff",
            ("@id", handoverId), ("@staff", StaffId))));
        AssertOk(passed);
    }

    [Fact]
    public async Task OpenTable_PutsTheBillOnTheTableList()
    {
        var headers = await _service.SignInAsync();

        var consumptionId = await _service.OpenTableAsync(Tables.List, headers);
        var list = await _service.CallAsync("DALLALIN.MPOS.FindTableOrderList", Json(new { ForceFull = true }), headers: headers);

        AssertOk(list);
        // The list comes back as a Zstd-compressed string, which is decompressed and parsed into
        // an array of tables; Single requires the test table to appear exactly once.
        var tables = JsonNode.Parse(CompressUtil.UnCompressByZstdEncoding((string)list["data"]!["Data"]))!.AsArray();
        var table = tables.Single(t => (long)t!["TableId"] == Tables.List)!;
        Assert.Equal(consumptionId, (long)table["CurrentOrder"]!["ConsumptionId"]);
        // Opening a table writes exactly one order linking the bill to that table.
        Assert.Equal(1L, Convert.ToInt64(await ScalarAsync(
            "SELECT COUNT(*) FROM `pos_order` WHERE `consumption_id` = @id AND `table_id` = @table", ("@id", consumptionId), ("@table", Tables.List))));
    }

    [Fact]
    public async Task SnackCart_SubmitOrder_WritesTheDishes()
    {
        var headers = await _service.SignInAsync();

        // The sum check below expects Cart(3) to come to 3 items in total.
        var added = await _service.CallAsync("DALLALIN.MPOS.SnackAddToShopCart", Json(new { CartContent = Cart(3) }), headers: headers);
        AssertOk(added);
        // OrderLogicData is a JSON string inside the answer and is parsed again to reach the new
        // bill's id; the snack cart creates the bill itself.
        var consumptionId = (long)JsonNode.Parse((string)added["data"]!["OrderLogic"]!["OrderLogicData"])!["Consumption"]!["Id"];
        _service.Track(consumptionId);
        var submitted = await _service.CallAsync("DALLALIN.MPOS.SubmitOrder", Json(new { ConsumptionId = consumptionId, OrderContextType = 1, PrintKitchenOrder = true }), headers: headers);

        AssertOk(submitted);
        Assert.Equal(3m, Convert.ToDecimal(await ScalarAsync(
            "SELECT SUM(`item_num`) FROM `pos_order_dish` WHERE `consumption_id` = @id", ("@id", consumptionId))));
        // After submitting, the bill has no cart left whose content is other than an empty array.
        Assert.Equal(0L, Convert.ToInt64(await ScalarAsync(
            "SELECT COUNT(*) FROM `pos_shop_cart` WHERE `consumption_id` = @id AND `content` <> '[]'", ("@id", consumptionId))));
        // 厨打单：一个菜品一张，挂在该单的订单上
        Assert.Equal(1L, Convert.ToInt64(await ScalarAsync(
            "SELECT COUNT(*) FROM `pos_print_order_record` r JOIN `pos_order` o ON o.`id` = r.`order_id` WHERE o.`consumption_id` = @id AND r.`print_ticket_type` = @type",
            ("@id", consumptionId), ("@type", (int)DALLALIN.RMS.BusinessLogicCommon.Enums.PrintTicketType.KitchenPrint))));
    }

    [Fact]
    public async Task Deposit_MovesToAnotherBill_OnlyFromTheBillHoldingIt()
    {
        // Fixed deposit id, inserted straight onto the first bill so the move can be tested
        // without a deposit job.
        const long depositId = 990000000000141;
        var headers = await _service.SignInAsync();
        var from = await _service.OpenTableAsync(Tables.Deposit, headers);
        var added = await _service.CallAsync("DALLALIN.MPOS.SnackAddToShopCart", Json(new { CartContent = Cart(1) }), headers: headers);
        var to = (long)JsonNode.Parse((string)added["data"]!["OrderLogic"]!["OrderLogicData"])!["Consumption"]!["Id"];
        _service.Track(to);
        await ExecuteAsync("INSERT INTO `pos_consumption_deposit` (`id`, `consumption_id`, `deposit_serial`, `origin_amount`, `balance_amount`, `status_code`) " +
            "VALUES (@id, @from, 'TD1', 50, 50, 1)", ("@id", depositId), ("@from", from));
        // The target of the move is the order of the snack bill made above.
        var aimOrderId = Convert.ToInt64(await ScalarAsync("SELECT `id` FROM `pos_order` WHERE `consumption_id` = @to", ("@to", to)));
        var request = Json(new { ConsumptionId = from, ConsumptionDepositId = depositId, AimOrderId = aimOrderId });

        var moved = await _service.CallAsync("DALLALIN.MPOS.DepositChangeConsumption", request, headers: headers);
        // The same request again must fail (status 1), because the deposit no longer sits on the
        // bill named in ConsumptionId.
        var again = await _service.CallAsync("DALLALIN.MPOS.DepositChangeConsumption", request, headers: headers);

        AssertOk(moved);
        Assert.Equal(to, Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_consumption_deposit` WHERE `id` = @id", ("@id", depositId))));
        Assert.Equal(1, (int)again["status"]);
    }

    [Fact]
    public async Task CashSettlePay_ThenCheckout_ClosesTheBill()
    {
        var headers = await _service.SignInAsync();
        var consumptionId = await _service.OpenTableAsync(Tables.Checkout, headers);
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.AddToShopCart", Json(new { ConsumptionId = consumptionId, CartContent = Cart(2) }), headers: headers));
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SubmitOrder", Json(new { ConsumptionId = consumptionId }), headers: headers));

        var paid = await _service.CallAsync("DALLALIN.MPOS.SettlePay",
            Json(new { ConsumptionId = consumptionId, PaymentPatternId = CashPatternId, Amount = 25m }), headers: headers);
        var checkout = await _service.CallAsync("DALLALIN.MPOS.Checkout", Json(new { ConsumptionId = consumptionId }), headers: headers);

        AssertOk(paid);
        Assert.Equal(0m, (decimal)paid["data"]!["RemainingObligationAmount"]);
        AssertOk(checkout);
        // After checkout the bill's consumption_status is 99.
        Assert.Equal(99, Convert.ToInt32(await ScalarAsync(
            "SELECT `consumption_status` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId))));
        // The paid rows must add up to exactly the 25 paid in cash.
        Assert.Equal(25m, Convert.ToDecimal(await ScalarAsync(
            "SELECT SUM(`paid_amount`) FROM `pos_consumption_pay` WHERE `consumption_id` = @id", ("@id", consumptionId))));
        // the pay belongs to the open shift, whose handover counts it
        Assert.Equal(await ScalarAsync("SELECT `id` FROM `pos_handover` WHERE `is_close` = 0 AND `open_handover_operator_id` = @staff", ("@staff", StaffId)),
            await ScalarAsync("SELECT `handover_id` FROM `pos_consumption_pay` WHERE `consumption_id` = @id", ("@id", consumptionId)));
    }

    [Fact]
    public async Task MemberFoundByMobileTail_LogsInOnTheBill()
    {
        var headers = await _service.SignInAsync();

        // "1234" must match exactly one card by mobile number tail; Single throws on none or
        // several.
        var found = await _service.CallAsync("DALLALIN.MPOS.SearchMemberCard", Json(new { SearchText = "1234" }), headers: headers);
        var cardId = (long)found["data"]!.AsArray().Single()!["CardId"];
        var consumptionId = await _service.OpenTableAsync(Tables.Member, headers);
        var card = await _service.CallAsync("DALLALIN.MPOS.GetMemberCardById", cardId.ToString(), headers: headers);
        var login = await _service.CallAsync("DALLALIN.MPOS.MemberLogin",
            new JsonObject { ["ConsumptionId"] = consumptionId, ["Card"] = card["data"]!.DeepClone(), ["LoginType"] = 1 }.ToJsonString(), headers: headers);

        AssertOk(found);
        Assert.Equal(5001L, cardId);
        AssertOk(login);
        // Seeded card 5001 belongs to member 7001; both must now be stored on the bill.
        Assert.Equal(7001L, Convert.ToInt64(await ScalarAsync(
            "SELECT `member_id` FROM `pos_consumption` WHERE `id` = @id AND `card_id` = @card", ("@id", consumptionId), ("@card", cardId))));
    }

    [Fact]
    public async Task ChangeGroup_TakesInAnEmptyTable()
    {
        var headers = await _service.SignInAsync();
        var consumptionId = await _service.OpenTableAsync(Tables.GroupMain, headers);
        var secondConsumptionId = await _service.OpenTableAsync(Tables.GroupSecond, headers);
        // Reads the order id of a bill; each of the two tables was opened as a bill of its own.
        async Task<long> OrderIdAsync(long id) => Convert.ToInt64(await ScalarAsync("SELECT `id` FROM `pos_order` WHERE `consumption_id` = @id", ("@id", id)));
        var (mainOrderId, secondOrderId) = (await OrderIdAsync(consumptionId), await OrderIdAsync(secondConsumptionId));
        // OperationParam is itself a JSON string nested inside the request.
        string Operation(int type, object tables) => Json(new { ConsumptionId = consumptionId, OperationType = type, OperationParam = Json(tables) });

        // Operation 23 lists both open tables with their orders on the main bill before the change
        // of group.
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.OrderOperation", Operation(23, new
        {
            Tables = new[] { new { TableId = Tables.GroupMain, OrderId = mainOrderId }, new { TableId = Tables.GroupSecond, OrderId = secondOrderId } }
        }), headers: headers));
        // Operation 25 repeats the two grouped tables and adds a third with OrderId 0, i.e. one
        // with no order yet.
        var changed = await _service.CallAsync("DALLALIN.MPOS.OrderOperation", Operation(25, new
        {
            CurrentConsumptionId = consumptionId,
            Tables = new[]
            {
                new { TableId = Tables.GroupMain, OrderId = mainOrderId }, new { TableId = Tables.GroupSecond, OrderId = secondOrderId },
                new { TableId = Tables.GroupAdded, OrderId = 0L }
            }
        }), headers: headers);

        AssertOk(changed);
        // All three tables must now have an order on the main bill.
        Assert.Equal(3L, Convert.ToInt64(await ScalarAsync(
            "SELECT COUNT(*) FROM `pos_order` WHERE `consumption_id` = @id AND `table_id` IN (@main, @second, @added)",
            ("@id", consumptionId), ("@main", Tables.GroupMain), ("@second", Tables.GroupSecond), ("@added", Tables.GroupAdded))));
    }

    [Fact]
    public async Task BookOrderArrived_MarksTheBookingArrived()
    {
        var headers = await _service.SignInAsync();

        // BookingId is a seeded booking; after this call, listing it must show Status 2.
        var arrived = await _service.CallAsync("DALLALIN.MPOS.BookOrderArrived", BookingId.ToString(), headers: headers);
        var listed = await _service.CallAsync("DALLALIN.MPOS.GetBookOrders", Json(new { BookingOrderIds = new[] { BookingId } }), headers: headers);

        AssertOk(arrived);
        AssertOk(listed);
        var booking = listed["data"]!.AsArray().Single()!;
        Assert.Equal(BookingId, (long)booking["Id"]);
        Assert.Equal(2, (int)booking["Status"]);
    }

    [Fact]
    public async Task EMenu_LogsIn_OpensATable_AndOrders()
    {
        // The answer is not used: the call is made only so that a shift is open, which the e-menu
        // login reports as CurrentHandoverId.
        await _service.SignInAsync(); // the shift the e-menu joins
        var headers = new Dictionary<string, string>
        {
            ["SessionID"] = DevicePrefix + "emenu-session", ["DeviceId"] = DevicePrefix + "emenu",
            ["Terminal-Type"] = "7", ["Operator-Id"] = StaffId.ToString()
        };

        var login = await _service.CallAsync("DALLALIN.EMenu.Login", Json(new { UserName = StaffSerial, Password = StaffPassword }), headers: headers);
        AssertOk(login);
        // The e-menu takes its shift id from the login answer rather than from SignInAsync.
        headers["Handover-Id"] = ((long)login["data"]!["CurrentHandoverId"]).ToString();
        var consumptionId = await _service.OpenTableAsync(Tables.EMenu, headers, "DALLALIN.EMenu.OpenTable");
        // Flag set before the cart call, so the bill reloaded with the added dishes already
        // carries HasCheckMustDish.
        AssertOk(await _service.CallAsync("DALLALIN.EMenu.UpdateHasCheckMustDishStatus", Json(new { ConsumptionId = consumptionId }), headers: headers));
        var added = await _service.CallAsync("DALLALIN.EMenu.AddToShopCart", Json(new { ConsumptionId = consumptionId, CartContent = Cart(1) }), headers: headers);
        var submitted = await _service.CallAsync("DALLALIN.EMenu.SubmitOrder", Json(new { ConsumptionId = consumptionId }), headers: headers);

        AssertOk(added);
        AssertOk(submitted);
        // the order's extra flags come back with the reloaded bill
        Assert.True((bool)JsonNode.Parse((string)added["data"]!["OrderLogic"]!["OrderLogicData"])!["Orders"]![0]!["Order"]!["BusinessExtraVm"]!["HasCheckMustDish"]);
        // Cart(1) must be written as one item in total on the bill.
        Assert.Equal(1m, Convert.ToDecimal(await ScalarAsync(
            "SELECT SUM(`item_num`) FROM `pos_order_dish` WHERE `consumption_id` = @id", ("@id", consumptionId))));
    }
}
