/*
 * Checks the meal pickup screen's service calls from end to end. Each test goes through the shared
 * ServiceFixture, which holds the HTTP client, base URL and port of the running service, and reads
 * the status and data fields of the JSON reply. The pickup-data test writes one take-number row
 * straight into the database, calls the service, and deletes the row afterwards so that other
 * tests sharing the database never see it.
 */
using System.Text.Json.Nodes;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common;

namespace Service.Tests;

/// <summary>
/// The meal pickup screen's jobs, through POST /api of the running service.
/// </summary>
[Collection(ServiceCollection.Name)]
public class MealPickupScreenTests
{
    private readonly ServiceFixture _service;

    /// <summary>
    /// xUnit passes in the fixture that the collection shares, so every test here talks to the same
    /// running service.
    /// </summary>
    public MealPickupScreenTests(ServiceFixture service) => _service = service;

    [Fact]
    public async Task ApiTest_AnswersOk()
    {
        var text = await _service.Http.GetStringAsync(_service.BaseUrl + "/api/test");

        Assert.Equal("ok", JsonNode.Parse(text)!.GetValue<string>());
    }

    [Fact]
    public async Task GetConfig_ReturnsShopAndThisHost()
    {
        var result = await _service.CallAsync("DALLALIN.MPOS.MealPickupScreen.GetConfig");

        Assert.Equal(0, (int)result["status"]);
        var data = result["data"]!;
        Assert.Equal(ServiceFixture.ShopCode, (string)data["ShopCode"]);
        Assert.Equal(ServiceFixture.ShopKey, (string)data["ShopKey"]);
        Assert.Equal(SecurityUtil.ClientId, (string)data["Mac"]);
        // Only the suffix is asserted, so any host before the colon passes; for port 5000 the
        // value must end in :5000.
        Assert.EndsWith(":" + _service.Port, (string)data["LocalHost"]);
    }

    [Fact]
    public async Task GetMealPickupData_ListsTodaysUntakenNumberAsMaking()
    {
        // The id is drawn from 2^60 up to long.MaxValue, and the number is T followed by six
        // digits, so the seeded row is unlikely to clash with other rows or earlier runs.
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        var number = "T" + Random.Shared.Next(100000, 999999);
        // the screen lists the shop's business day, which changes at the shop's own hour
        await DbConnectHelper.SaveSettingConnectionString(ServiceFixture.ConnectionString);
        await DbConnectHelper.Init();
        // The row has call_number_status 0 and take_meel_status 0, which the assertions below
        // expect to be listed under MakingNumbers and not under WaitTakeNumbers.
        await ServiceFixture.ExecuteAsync(
            "INSERT INTO `pos_take_number` (`id`, `shop_code`, `snack_take_number`, `order_create_time`, `business_date`, " +
            "`call_number_status`, `take_meel_status`, `status_code`) VALUES (@id, @shop, @number, @now, @today, 0, 0, 1)",
            ("@id", id), ("@shop", ServiceFixture.ShopCode), ("@number", number), ("@now", DateTime.Now), ("@today", DataCache.Instance.CurrentBusinessDate));
        try
        {
            var result = await _service.CallAsync("DALLALIN.MPOS.MealPickupScreen.GetMealPickupData");

            Assert.Equal(0, (int)result["status"]);
            var making = result["data"]!["MakingNumbers"]!.AsArray().Select(n => (string)n).ToList();
            var waiting = result["data"]!["WaitTakeNumbers"]!.AsArray().Select(n => (string)n).ToList();
            Assert.Contains(number, making);
            Assert.DoesNotContain(number, waiting);
        }
        finally
        {
            // This runs even when an assertion fails, so the random row never stays behind in
            // pos_take_number.
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_take_number` WHERE `id` = @id", ("@id", id));
        }
    }
}
