/*
 * Tests that drive the snack ordering page in bUnit and check what its buttons under the cart do.
 * ShowSnackPageAsync signs in and sets the ordering mode and current user. It then renders
 * SnackOrderDishPage and waits until a bill is loaded. It returns a function that reads the page's
 * current bill id. The quick-pay test saves a single visible cash entry and turns on cash flash
 * payment, then taps one dish and the cash button. It expects the page to move to a fresh bill and
 * the first bill to be settled for the dish's price. The number-plate test types 88 into the
 * dialog and expects the button to show it.
 */
using Bunit;
using Bunit.Rendering;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Snack;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The snack page's buttons under its cart: a quick-pay payment (快捷支付) and the 号牌 button.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>The snack page shown as the tables page opens it, signed in, its bill loaded; returns the page and its current bill's id.</summary>
    private async Task<(Bunit.BunitContext Context, IRenderedComponent<ContainerFragment> Root, Func<long> Bill)> ShowSnackPageAsync()
    {
        await _service.SignInAsync(); // the shift is open
        // Both settings are made before the page is rendered, so its first render reads them.
        DataCache.Instance.OnlineConfig.OrderingMode = 3;
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<SnackOrderDishPage>(0); b.CloseComponent(); });
        // A local function rather than a value: each call reads the page's current bill again, so
        // it follows the page when checkout replaces the bill. It gives 0 while the container has
        // no service.
        long Bill() => root.FindComponent<OrderDishDialogComp>().Instance.ParentContainer.Service?.OrderLogic.Consumption.Id ?? 0;
        // Waits up to 30 s until a bill id exists and the loading text has gone from the markup.
        root.WaitForAssertion(() => Assert.False(Bill() == 0 || root.Markup.Contains("订单加载中")), TimeSpan.FromSeconds(30));
        Track(Bill());
        // a user's tap in the page's first 100 ms is ignored (OrderDishHelper)
        await Task.Delay(100);
        // Bill is handed back as the function, so callers see the id after it changes.
        return (context, root, Bill);
    }

    [Fact]
    public Task QuickCashPayWithFlashPayment_SettlesTheSnackBillInOnePress() => WithDishesAsync(async () =>
    {
        // 现金 shown among the page's quick payments (支付设置 - 快捷支付), cash flash payment on
        var local = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
        // The only entry, so the quick payment row holds just this cash button.
        local.FastPaymentSettingSort.DragDropItems = new() { new() { Id = CashPatternId, Name = "Test cash", IsShow = true, SortIndex = 1 } };
        await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), local, nameof(local.FastPaymentSettingSort));
        DataCache.Instance.OnlineConfig.CashFlashPayment = 1;
        var (context, root, bill) = await ShowSnackPageAsync();
        await using var __ = context;
        // The id before paying; once the bill is settled, the page opens a new bill and bill() no
        // longer returns this one.
        var settled = bill();

        // Awaited, so the dish is in the cart before the pay button is pressed.
        await root.InvokeAsync(() => root.FindAll(".product").First(d => d.TextContent.Contains("Test noodles")).ClickAsync(new MouseEventArgs()));
        // Not awaited: the press's work may still be running while the wait below polls for the
        // new bill.
        _ = root.InvokeAsync(() => root.FindAll(".pay-methods-btn").First(b => b.TextContent.Contains("Test cash")).ClickAsync(new MouseEventArgs()));

        // Neither 0 nor the old id means the page has moved on to a fresh bill.
        root.WaitForAssertion(() => Assert.DoesNotContain(bill(), new[] { 0, settled }), TimeSpan.FromSeconds(30));
        Track(bill());
        Assert.Equal((int)DiningOrderStatus.ClearPaid, await StatusAsync(settled));
        // 12.5 is one portion of Test noodles, the only dish tapped, so one payment covers the
        // whole bill.
        Assert.Equal(12.5m, Convert.ToDecimal(await ScalarAsync("SELECT SUM(`paid_amount`) FROM `pos_consumption_pay` WHERE `consumption_id` = @id", ("@id", settled))));
    });

    [Fact]
    public Task BrandNumberEntered_ShowsOnTheBrandButton() => WithDishesAsync(async () =>
    {
        DataCache.Instance.OnlineConfig.MealPickupMode = 2; // 餐牌号取餐
        var (context, root, _) = await ShowSnackPageAsync();
        await using var __ = context;

        // Not awaited because the press opens a modal; the next line waits for its input to
        // appear.
        _ = root.InvokeAsync(() => root.FindAll(".order__member-btn").First(b => b.TextContent.Trim() == "输入号牌").ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => root.Find(".modal .dallalin-stepper__input").Input("88"));
        await ClickAsync(root, "确定");

        // The button's text changes from 输入号牌 to 号牌 followed by the number entered.
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".order__member-btn"), b => b.TextContent.Trim() == "号牌88"), TimeSpan.FromSeconds(10));
    });
}
