/*
 * Tests the handheld's snack bill jobs over the API, each signing in as a device of its own so
 * SnackAddToShopCart gives a bill no other test touches. SnackBillAsync adds one dish to that
 * device's snack bill and returns the bill id read from the nested OrderLogicData JSON. The tests
 * then call the job under test and read pos_order, pos_consumption, pos_consumption_pay and
 * pos_order_fee back by SQL. Prepaid amounts are taken with PrepareAmount before the refund jobs,
 * and the closed-bill case submits, pays and checks out first.
 */
using System.Text.Json.Nodes;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The handheld's snack bill through POST /api: take-away and eat-in, and the refund of a prepaid
/// amount (押金), each on a handheld of its own so its snack bill is its own.
/// </summary>
[Collection(ServiceCollection.Name)]
public class SnackTakeOutAndPrepaidRefundTests
{
    private readonly ServiceFixture _service;

    public SnackTakeOutAndPrepaidRefundTests(ServiceFixture service) => _service = service;

    private static void AssertOk(JsonObject result) => Assert.True((int)result["status"] == 0, result.ToJsonString());

    private async Task<long> SnackBillAsync(Dictionary<string, string> headers)
    {
        var added = await _service.CallAsync("DALLALIN.MPOS.SnackAddToShopCart", Json(new { CartContent = Cart(1) }), headers: headers);
        AssertOk(added);
        // OrderLogicData is a JSON string inside the reply, parsed again to reach the bill id.
        var consumptionId = (long)JsonNode.Parse((string)added["data"]!["OrderLogic"]!["OrderLogicData"])!["Consumption"]!["Id"];
        _service.Track(consumptionId);
        return consumptionId;
    }

    /// <summary>
    /// The order's and the bill's order types joined as one string, e.g. "7,7".
    /// </summary>
    private static async Task<string> OrderTypesAsync(long consumptionId) => (string)await ScalarAsync(
        "SELECT CONCAT(o.`order_type`, ',', c.`order_type`) FROM `pos_order` o JOIN `pos_consumption` c ON c.`id` = o.`consumption_id` WHERE c.`id` = @id", ("@id", consumptionId));

    [Fact]
    public async Task SnackSetOrderTakeOut_TurnsTheBillTakeAwayAndBack()
    {
        var headers = await _service.SignInAsync(device: "snack-takeout");
        var consumptionId = await SnackBillAsync(headers);

        // The same bill is switched to take-away and back, and read after each step.
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SnackSetOrderTakeOut", Json(new { IsTakeOut = true }), headers: headers));
        var takeAway = await OrderTypesAsync(consumptionId);
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SnackSetOrderTakeOut", Json(new { IsTakeOut = false }), headers: headers));
        var eatIn = await OrderTypesAsync(consumptionId);

        // 外带 7 / 堂食 1 on the order and the bill
        Assert.Equal("7,7", takeAway);
        Assert.Equal("1,1", eatIn);
    }

    [Fact]
    public async Task SnackRefundPrepareAmount_ReturnsThePrepaidAmountOfAnOpenBill()
    {
        var headers = await _service.SignInAsync(device: "snack-prepaid");
        var consumptionId = await SnackBillAsync(headers);
        // Takes 10 in cash as the prepaid amount on the open bill.
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.PrepareAmount",
            Json(new { ConsumptionId = consumptionId, Amount = 10m, PaymentPatternId = CashPatternId, OrderContextType = 1 }), headers: headers));

        var refunded = await _service.CallAsync("DALLALIN.MPOS.SnackRefundPrepareAmount", Json(new { ConsumptionId = consumptionId, RefundAmount = 10m }), headers: headers);

        AssertOk(refunded);
        // Refunding the full 10 brings both prepared and paid amounts to 0, read back with the
        // four decimals they are stored with.
        Assert.Equal("0.0000,0.0000", (string)await ScalarAsync(
            "SELECT CONCAT(`prepare_amount`, ',', `paid_amount`) FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId)));
        // The refund is recorded on the bill's pay rows, totalling the 10 taken.
        Assert.Equal(10m, Convert.ToDecimal(await ScalarAsync("SELECT SUM(`refund_amount`) FROM `pos_consumption_pay` WHERE `consumption_id` = @id", ("@id", consumptionId))));
        // the prepaid fee is refunded, so the bill no longer owes it
        Assert.Equal(1, Convert.ToInt32(await ScalarAsync(
            "SELECT `is_prepare_amount_refund` FROM `pos_order_fee` WHERE `consumption_id` = @id AND `status_code` = 1", ("@id", consumptionId))));
    }

    [Fact]
    public async Task RefundPrepareAmount_ReturnsADepositTakenInCash()
    {
        var headers = await _service.SignInAsync(device: "cash-deposit");
        var consumptionId = await SnackBillAsync(headers);
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.PrepareAmount",
            Json(new { ConsumptionId = consumptionId, Amount = 10m, PaymentPatternId = CashPatternId, OrderContextType = 1 }), headers: headers));

        // the deposit refund takes the pays recorded as deposit: a cash one among them
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.RefundPrepareAmount", Json(new { ConsumptionId = consumptionId, RefundAmount = 10m, OrderContextType = 1 }), headers: headers));
        // The refunds on the pay rows must total the 10 taken in cash.
        Assert.Equal(10m, Convert.ToDecimal(await ScalarAsync("SELECT SUM(`refund_amount`) FROM `pos_consumption_pay` WHERE `consumption_id` = @id", ("@id", consumptionId))));
    }

    [Fact]
    public async Task SnackRefundPrepareAmount_RefusesAClosedBillWithoutPrepaidAmount()
    {
        var headers = await _service.SignInAsync(device: "snack-closed");
        var consumptionId = await SnackBillAsync(headers);
        // Submit, pay 12.5 and check out leave a closed bill with no prepaid amount.
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SubmitOrder", Json(new { ConsumptionId = consumptionId, OrderContextType = 1 }), headers: headers));
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.SettlePay",
            Json(new { ConsumptionId = consumptionId, PaymentPatternId = CashPatternId, Amount = 12.5m, OrderContextType = 1 }), headers: headers));
        AssertOk(await _service.CallAsync("DALLALIN.MPOS.Checkout", Json(new { ConsumptionId = consumptionId, OrderContextType = 1 }), headers: headers));
        // The bill's pay row, named in RefundPayMaps to try refunding it.
        var payId = Convert.ToInt64(await ScalarAsync("SELECT `id` FROM `pos_consumption_pay` WHERE `consumption_id` = @id", ("@id", consumptionId)));

        // Built with JsonObject because the pay id has to become a property name.
        var refused = await _service.CallAsync("DALLALIN.MPOS.SnackRefundPrepareAmount",
            new JsonObject { ["ConsumptionId"] = consumptionId, ["RefundAmount"] = 12.5m, ["RefundPayMaps"] = new JsonObject { [payId.ToString()] = 12.5m } }.ToJsonString(), headers: headers);

        Assert.Equal(1, (int)refused["status"]);
        Assert.Equal("没有可退的押金", (string)refused["msg"]);
        // The refused refund leaves the bill's status and its 12.5 paid as they were.
        Assert.Equal("99,12.5000", (string)await ScalarAsync(
            "SELECT CONCAT(`consumption_status`, ',', `paid_amount`) FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId)));
    }
}
