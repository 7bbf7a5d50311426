/*
 * Drives a snack bill through the service layer, then checks the rendered hang-order dialog. The
 * test creates a snack settle under its own device name and registers the consumption with Track.
 * It adds one dish, marks the order take-out and hangs it. Only after the bill is hung does it
 * open TakeSnakHangOrderDialog through ShowAsync and wait for the bill's card.
 */
using BootstrapBlazor.Components;
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Snack;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>取单 lists a hung 外带 snack bill as 外带: the hung bill keeps its order type.</summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task HungTakeAwaySnackBill_ReadsTakeAwayInTheTakeOrderDialog()
    {
        // The dish is built in memory with one default spec priced 12.5, so ordering it needs no
        // dish row in the database.
        var dish = new DishPriceModel
        {
            Dish = new DishModel { DishId = 990000000000902, DishName = "Test hung takeaway", DishSerial = "TH1", IsEnable = 1 },
            Specs = new List<DishSpecModel> { new() { SpecId = 990000000000132, SpecName = "Bowl", OriginPrice = 12.5m, IsDefault = true } }
        };
        var snack = await OrderService.CreatePOSSnackSettle(DevicePrefix + "pos-hang-takeaway", TerminalId);
        Track(snack.OrderLogic.Consumption.Id);
        await snack.AddToShopCart(new() { BusinessLogicBiz.OrderOneDish(dish, null, 1) });
        // Take-out is set before hanging, because the dialog reads the hung bill.
        await snack.SnackSetOrderTakeOut(true);
        await snack.SnackHangOrder(0, StaffId, "Service test");

        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<TakeSnakHangOrderDialog, DialogResult>(new DialogCompOption { ComponentParamters = new Dictionary<string, object>() }));
        await using var __ = context;

        // Single picks the card by the dish name, so it fails if no card or several cards match.
        // The wait retries for up to 20 seconds while the dialog loads.
        root.WaitForAssertion(() => Assert.Equal("外带",
            root.FindAll(".hang-order").Single(t => t.TextContent.Contains("Test hung takeaway")).QuerySelector(".hang-order__type-tag")!.TextContent.Trim()), TimeSpan.FromSeconds(20));
    }
}
