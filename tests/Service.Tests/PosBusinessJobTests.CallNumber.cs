/*
 * Checks that snack checkouts under call-number pickup (MealPickupMode 1) hand out take numbers in
 * sequence and that those numbers reach every place that reads them. SnackCheckoutAsync builds,
 * prices, pays and checks out a one-dish snack bill and returns the take number the checkout
 * assigned. The tests then look for that number on TakeNumberService's pickup screen, on the cards
 * of TakeNumberCallTakePage, and in pos_take_number after the number is called from the page.
 * MealPickupMode sits on the shared DataCache config, so whatever sets it puts the previous value
 * back in a finally block, even when an assertion fails.
 */
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.POS.Pages.TakeNumber;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 叫号取餐 (MealPickupMode 1): the snack page's checkout gives each bill the next take number, which the
/// 叫号 list and the service's meal-pickup screen read from pos_take_number.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>A snack bill of the device with one bowl in the cart, paid in cash and checked out as the snack page does.</summary>
    private async Task<string> SnackCheckoutAsync(string device)
    {
        var snack = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        // The consumption id is handed to Track before any later step can throw.
        Track(snack.OrderLogic.Consumption.Id);
        await snack.AddToShopCart(Dish(1));
        // The amount is calculated before TotalObligationAmount is read on the next line, so the
        // cash payment covers exactly what the bill owes.
        snack.OrderLogic.CalcConsumptionAmount();
        await snack.CashPay(new CashPayParamVModel { Amount = snack.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await snack.SnackCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // SnackTakeNumber is read only after SnackCheckOut, because the checkout is the step that
        // assigns it; it comes back as a string.
        return snack.OrderLogic.Consumption.SnackTakeNumber;
    }

    [Fact]
    public async Task SnackCheckoutsInCallNumberMode_TakeNumbersInOrder_OnTheMealPickupScreen()
    {
        const string device = DevicePrefix + "pos-call";
        var mode = DataCache.Instance.OnlineConfig.MealPickupMode;
        // The mode is switched before either checkout, because the numbers are assigned at
        // checkout time.
        DataCache.Instance.OnlineConfig.MealPickupMode = 1;
        try
        {
            var first = await SnackCheckoutAsync(device);
            var second = await SnackCheckoutAsync(device);
            var screen = await new TakeNumberService().GetMealPickupScreenItems();

            // Parsing both numbers as integers requires consecutive checkouts to differ by exactly
            // one, for example "17" followed by "18".
            Assert.Equal(int.Parse(first) + 1, int.Parse(second));
            // Filtering the screen down to these two numbers ignores numbers left by other tests,
            // yet still requires both to appear, each once, with the first number ahead of the
            // second.
            Assert.Equal(new[] { first, second }, screen.MakingNumbers.Where(n => n == first || n == second));
        }
        finally
        {
            DataCache.Instance.OnlineConfig.MealPickupMode = mode;
        }
    }

    /// <summary>One snack checkout in 叫号取餐 mode: its take number, waiting on the 叫号 page.</summary>
    private async Task<string> CallNumberCheckoutAsync(string device)
    {
        // The mode is restored as soon as the checkout returns, so the page tests that follow
        // render under the configured mode while the number is still waiting to be called.
        var mode = DataCache.Instance.OnlineConfig.MealPickupMode;
        DataCache.Instance.OnlineConfig.MealPickupMode = 1;
        try
        {
            return await SnackCheckoutAsync(device);
        }
        finally
        {
            DataCache.Instance.OnlineConfig.MealPickupMode = mode;
        }
    }

    [Fact]
    public async Task CallNumberPage_ListsTheWaitingNumber()
    {
        var number = await CallNumberCheckoutAsync(DevicePrefix + "pos-call-list");

        // The alert callback does nothing here, because the page is rendered directly through the
        // render fragment.
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<TakeNumberCallTakePage>(0); b.CloseComponent(); });
        await using var _ = context;

        // The assertion is retried for up to 20 seconds, because the page loads its list
        // asynchronously.
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".call-card"), c => c.TextContent.Contains(number)), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task CallNumberPage_CallsTheNumberTyped()
    {
        var number = await CallNumberCheckoutAsync(DevicePrefix + "pos-call-typed");
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<TakeNumberCallTakePage>(0); b.CloseComponent(); });
        await using var _ = context;
        // Waiting for at least one card makes sure the page has loaded before the number is typed
        // in.
        root.WaitForAssertion(() => Assert.NotEmpty(root.FindAll(".call-card")), TimeSpan.FromSeconds(20));

        root.Find("input[placeholder=请输入取餐号]").Input(number);
        root.Find("button.take-number-submit__btn").Click();

        // Taking the newest row for the number (ORDER BY created_on DESC LIMIT 1) ignores older
        // rows with the same take number. EventuallyAsync polls for up to 10 seconds until that
        // row's call_number_times reaches 1.
        Assert.True(await _service.EventuallyAsync(async () => Convert.ToInt32(await ScalarAsync(
            "SELECT `call_number_times` FROM `pos_take_number` WHERE `snack_take_number` = @n ORDER BY `created_on` DESC LIMIT 1", ("@n", number))) == 1, TimeSpan.FromSeconds(10)));
    }
}
