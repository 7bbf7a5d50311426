/*
 * Checks three snack-page bill jobs through OrderService.CreatePOSSnackSettle, which returns a
 * device's current snack bill as a service holding its OrderLogic. Each test builds a device
 * serial from DevicePrefix, so every test works on a bill of its own, and hands each consumption
 * id to Track so the fixture can remove it. To see which bill a device holds after a step, the
 * tests call CreatePOSSnackSettle again for the same device: the same bill after the cart is
 * emptied, and the hung bill after 取单.
 */
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The snack page's bill: its order type (堂食, or 外带 where the device's 快餐整单外带 defaults to it), and the device
/// keeping its bill when the cart is emptied, and 取单 taking the hung bill back instead of leaving it empty.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task NewSnackBill_IsDineIn_OrTakeAwayOnADeviceSetToIt()
    {
        const string packDevice = DevicePrefix + "pos-pack";
        // Saved before the bill is created, so the new bill on this device picks the setting up;
        // the last argument names the one field being saved.
        await new PosConfigService().SavePosConfigAsync(packDevice, new PosLocalConfigVModel { IsEntireOrderPack = true }, nameof(PosLocalConfigVModel.IsEntireOrderPack));
        try
        {
            // A second device with no saved config shows the default order type.
            var dineIn = await OrderService.CreatePOSSnackSettle(DevicePrefix + "pos-dine", TerminalId);
            Track(dineIn.OrderLogic.Consumption.Id);
            var pack = await OrderService.CreatePOSSnackSettle(packDevice, TerminalId);
            Track(pack.OrderLogic.Consumption.Id);

            // as read back from pos_consumption and pos_order
            Assert.Equal((OrderType.堂食, OrderType.堂食), (dineIn.OrderLogic.Consumption.OrderType, dineIn.OrderLogic.MainOrder.Order.OrderType));
            // The bill and its main order must both carry the type; comparing them as a pair shows
            // both values when one fails.
            Assert.Equal((OrderType.TakeAway, OrderType.TakeAway), (pack.OrderLogic.Consumption.OrderType, pack.OrderLogic.MainOrder.Order.OrderType));
        }
        finally
        {
            // The config row is removed even when an assert fails, so it does not carry over to a
            // later run on the same serial.
            await ExecuteAsync("DELETE FROM `pos_local_config` WHERE `device_sn` = @sn", ("@sn", packDevice));
        }
    }

    [Fact]
    public async Task EmptiedSnackCart_LeavesTheDeviceOnItsBill()
    {
        const string device = DevicePrefix + "pos-clear";
        var snack = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        Track(snack.OrderLogic.Consumption.Id);
        await snack.AddToShopCart(Dish(1));

        // Emptying the cart is the only step between the two calls, so the assert shows it keeps
        // the device on this bill instead of giving it a new one.
        await snack.ClearShopCart();
        var next = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        Track(next.OrderLogic.Consumption.Id);

        Assert.Equal(snack.OrderLogic.Consumption.Id, next.OrderLogic.Consumption.Id);
    }

    [Fact]
    public async Task SnackHangThenRestore_TakesTheHungBillBack_AndLetsTheDevicesEmptyBillGo()
    {
        const string device = DevicePrefix + "pos-hang";
        var snack = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        Track(snack.OrderLogic.Consumption.Id);
        await snack.AddToShopCart(Dish(2));

        // The first argument is hang type 0, the POS snack hang as ServiceGapTests writes it.
        await snack.SnackHangOrder(0, StaffId, "Service test");
        // The hung row is found by its bill id with status_code 1; the last assert expects the
        // same row at 0 once it is restored.
        var hangId = Convert.ToInt64(await ScalarAsync("SELECT `id` FROM `pos_hang_order` WHERE `consumption_id` = @id AND `status_code` = 1",
            ("@id", snack.OrderLogic.Consumption.Id)));
        // After the hang the device gets a new empty bill, whose id is kept to check that it is
        // cancelled once the hung bill is taken back.
        var next = await OrderService.CreatePOSSnackSettle(device, TerminalId);
        var nextId = next.OrderLogic.Consumption.Id;
        Track(nextId);
        await next.ReStoreFromHangOrder(hangId, device, TerminalId);
        var reloaded = await OrderService.CreatePOSSnackSettle(device, TerminalId);

        Assert.Equal(snack.OrderLogic.Consumption.Id, reloaded.OrderLogic.Consumption.Id);
        // Two portions went into the cart before the hang, so ItemNum sums to 2.
        Assert.Equal(2m, reloaded.OrderLogic.GetShopCartItems().Sum(t => t.ItemNum));
        Assert.Equal((int)DiningOrderStatus.Cancel, await StatusAsync(nextId));
        Assert.Equal(0, Convert.ToInt32(await ScalarAsync("SELECT `status_code` FROM `pos_hang_order` WHERE `id` = @id", ("@id", hangId))));
    }
}
