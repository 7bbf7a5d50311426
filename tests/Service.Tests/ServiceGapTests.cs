/*
 * Exercises handheld jobs through the running service's API with ServiceFixture.CallAsync, which
 * takes a method name and a JSON body and returns the parsed reply. AssertOk requires status 0 and
 * prints the whole reply when it is not. Each test signs in first and passes the returned headers
 * to every call. Bills created are handed to Track, and rows the tests write or leave directly,
 * such as bookings, saleouts and hang rows, are deleted before the asserts run, so a failed assert
 * does not skip their removal.
 */
using System.Text;
using System.Text.Json.Nodes;
using DALLALIN.RMS.Common;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The handheld's jobs that had no handler, no upload queue, other status codes or no creator,
/// through POST /api of the running service on the fixture's seeded shop.
/// </summary>
[Collection(ServiceCollection.Name)]
public class ServiceGapTests
{
    private readonly ServiceFixture _service;

    public ServiceGapTests(ServiceFixture service) => _service = service;

    private static void AssertOk(JsonObject result) => Assert.True((int)result["status"] == 0, result.ToJsonString());

    [Fact]
    public async Task BookOpenTable_OpensTheBookedTable()
    {
        const long cloudBookingId = 8001; // the cloud stand-in's booking, not yet arrived
        var headers = await _service.SignInAsync();

        var opened = await _service.CallAsync("DALLALIN.MPOS.BookOpenTable", Json(new { BookingOrderId = cloudBookingId, SelectTableIds = new[] { Tables.Booked } }), headers: headers);
        // Removed before any assert can fail and skip the cleanup.
        await ExecuteAsync("DELETE FROM `pos_booking_order` WHERE `id` = @id", ("@id", cloudBookingId));

        AssertOk(opened);
        _service.Track((long)opened["data"]!["ConsumptionId"]);
        // The order must be on the booked table and carry the booking id.
        Assert.Equal(cloudBookingId, Convert.ToInt64(await ScalarAsync(
            "SELECT `book_order_id` FROM `pos_order` WHERE `id` = @id AND `table_id` = @table", ("@id", (long)opened["data"]!["OrderId"]), ("@table", Tables.Booked))));
    }

    [Fact]
    public async Task Checkout_QueuesTheBill_AndTheWorkerUploadsIt()
    {
        var headers = await _service.SignInAsync();
        var consumptionId = await _service.OpenTableAsync(Tables.Upload, headers);
        // One dish in the cart, submitted, then 12.5 paid in cash, so the checkout closes a paid
        // bill.
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.AddToShopCart", Json(new { ConsumptionId = consumptionId, CartContent = Cart(1) }), headers: headers));
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SubmitOrder", Json(new { ConsumptionId = consumptionId }), headers: headers));
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SettlePay", Json(new { ConsumptionId = consumptionId, PaymentPatternId = CashPatternId, Amount = 12.5m }), headers: headers));

        AssertOk(await _service.CallAsync("DALLALIN.MPOS.Checkout", Json(new { ConsumptionId = consumptionId }), headers: headers));

        // uploaded (1) to the cloud stand-in, which answered with its id, at the version the checkout left
        var uploaded = await _service.EventuallyAsync(async () => Convert.ToInt64(await ScalarAsync(
            "SELECT COUNT(*) FROM `pos_consumption_sync` WHERE `consumption_id` = @id AND `upload_status` = 1 AND `cloud_consumption_id` > 0 AND `status_code` = 1",
            ("@id", consumptionId))) == 1, TimeSpan.FromSeconds(20));
        // EventuallyAsync retries the count for up to 20 seconds, as the upload happens after
        // Checkout returns; it gives false if the row never appears.
        Assert.True(uploaded, "the checked-out bill was not uploaded");
    }

    [Fact]
    public async Task LiveRowsAreOne_TheBillAsThePosReadsIt_TheSaleoutUntilCancelled()
    {
        const long dishId = 990000000000135;
        var headers = await _service.SignInAsync();
        var billId = await _service.OpenTableAsync(Tables.Search, headers);
        // The saleout request is JSON, compressed with zstd and sent as the data field.
        var save = Json(new { SaleOutModel = new { DishId = dishId, DishName = "Gap soup", ItemType = 1, SaleOutType = 1 } });
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SaveSaleout", Json(new { data = CompressUtil.CompressByZstdEncoding(save) }), headers: headers));
        var saleoutId = Convert.ToInt64(await ScalarAsync("SELECT `id` FROM `pos_dish_sale_out` WHERE `dish_id` = @dish", ("@dish", dishId)));
        // The saleout configs come back as base64 of zstd-compressed text; Listed decodes them and
        // looks for the dish name.
        async Task<bool> Listed() => Encoding.UTF8.GetString(CompressUtil.UnCompressByZstd(Convert.FromBase64String(
            (string)(await _service.CallAsync("DALLALIN.MPOS.GetSaleoutConfigs", "{}", headers: headers))["data"]!["Data"]))).Contains("Gap soup");

        var listed = await Listed();
        // Cancelled through the EMenu method; the same listing must then no longer show the dish.
        AssertOk(await _service.CallAsync("DALLALIN.EMenu.CancelSaleout", Json(new { SaleoutIds = new[] { saleoutId } }), headers: headers));
        var listedAfterCancel = await Listed();
        // Both saleout tables are cleared before the asserts so the dish id does not stay sold
        // out.
        await ExecuteAsync("DELETE FROM `pos_dish_sale_out` WHERE `dish_id` = @dish", ("@dish", dishId));
        await ExecuteAsync("DELETE FROM `pos_dish_sale_out_log` WHERE `dish_id` = @dish", ("@dish", dishId));

        // the order search and the print-task page read bills with StatusCode 1
        Assert.Equal(1L, Convert.ToInt64(await ScalarAsync("SELECT COUNT(*) FROM `pos_consumption` WHERE `id` = @id AND `status_code` = 1", ("@id", billId))));
        Assert.True(listed);
        Assert.False(listedAfterCancel);
    }

    [Fact]
    public async Task OpenTable_RecordsTheSignedInStaffAsCreator()
    {
        var headers = await _service.SignInAsync();

        var consumptionId = await _service.OpenTableAsync(Tables.Creator, headers);

        // Bill and order must both record the staff id in created_by and the display name in
        // created_name.
        Assert.Equal(StaffId, Convert.ToInt64(await ScalarAsync("SELECT `created_by` FROM `pos_consumption` WHERE `id` = @id AND `created_name` LIKE '%Service test%'", ("@id", consumptionId))));
        Assert.Equal(StaffId, Convert.ToInt64(await ScalarAsync("SELECT `created_by` FROM `pos_order` WHERE `consumption_id` = @id AND `created_name` LIKE '%Service test%'", ("@id", consumptionId))));
    }

    [Fact]
    public async Task SnackHangCount_CountsWhatTheHangListShows()
    {
        var headers = await _service.SignInAsync();
        // a POS snack hang (type 0), as the POS writes it, on a bill of its own
        var posBillId = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        _service.Track(posBillId);
        await ExecuteAsync("INSERT INTO `pos_hang_order` (`id`, `consumption_id`, `hang_type`, `status_code`) VALUES (@id, @id, 0, 1)", ("@id", posBillId));
        // The handheld's snack bill gets one dish, so hanging it adds a second hang row.
        var added = await _service.CallAsync("DALLALIN.MPOS.SnackAddToShopCart", Json(new { CartContent = Cart(1) }), headers: headers);
        // The bill id sits in OrderLogicData, a JSON string inside the reply, so it is parsed a
        // second time.
        _service.Track((long)JsonNode.Parse((string)added["data"]!["OrderLogic"]!["OrderLogicData"])!["Consumption"]!["Id"]);
        var hung = await _service.CallAsync("DALLALIN.MPOS.SnackHangOrder", "{}", headers: headers);
        AssertOk(hung);
        // Hanging hands back a new current bill, which is tracked too.
        _service.Track((long)JsonNode.Parse((string)hung["data"]!["CurrentOrder"]!["OrderLogicData"])!["Consumption"]!["Id"]);

        var count = await _service.CallAsync("DALLALIN.MPOS.GetSnackHangOrderCount", "{}", headers: headers);
        var list = await _service.CallAsync("DALLALIN.MPOS.GetSnackHangOrderList", "{}", headers: headers);
        // the row has no hang content: gone before the POS's 取单 list of a later test reads every hang
        await ExecuteAsync("DELETE FROM `pos_hang_order` WHERE `id` = @id", ("@id", posBillId));

        Assert.True((int)list["data"]!["HangOrderCount"] > 0);
        // The count job must agree with the list's count, whatever other hangs exist.
        Assert.Equal((int)list["data"]!["HangOrderCount"], (int)count["data"]!);
    }
}
