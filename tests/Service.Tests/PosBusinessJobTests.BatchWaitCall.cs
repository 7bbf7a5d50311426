/*
 * Checks 批量等叫 on a bill whose dishes are ordered but not yet sent. Both test dishes are marked
 * waiting on the rendered page, 下单 then sends them, and the test polls until both pos_order_dish
 * rows carry is_call_up 1.
 */
using Bunit;
using DALLALIN.RMS.Business;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>批量等叫 on a new bill whose dishes are not sent yet: the dishes wait, and are sent waiting (is_call_up 1).</summary>
public partial class PosBusinessJobTests
{
    private const long UnsentWaitTable = 990000000000901;

    [Fact]
    public Task UnsentDishes_WaitThroughBatchWaitCall_AndAreSentWaiting() => WithDishesAsync(async () =>
    {
        var dishes = BusinessLogicBiz.FindDishPriceViewList().Where(t => t.Dish.DishTypeId == DishTypeId).Select(t => BusinessLogicBiz.OrderOneDish(t, null, 1)).ToList();
        // The table is opened with the dishes but not saved, so they are still unsent when 批量等叫
        // runs.
        var bill = await OpenTableWithDishAsync(UnsentWaitTable, dishes);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        await using var __ = context;

        await BatchWaitCallAllAsync(root);
        await ClickAsync(root, "下单");

        // EventuallyAsync retries the count for up to 20 seconds, since the rows may be written
        // after the click returns; the count must be exactly 2, one row per test dish.
        Assert.True(await _service.EventuallyAsync(async () => Convert.ToInt32(await ScalarAsync(
            "SELECT COUNT(*) FROM `pos_order_dish` WHERE `consumption_id` = @id AND `status_code` = 1 AND `is_call_up` = 1", ("@id", bill.OrderLogic.Consumption.Id))) == 2, TimeSpan.FromSeconds(20)));
    });
}
