/*
 * Drives the bUnit-rendered order page to wait-call every dish and then call up one, and reads
 * is_call_up for each dish back from the database. The test runs inside WithDishesAsync on a table
 * id of its own, and uses the partial class's DishOperationAsync, ShowOrderPageAsync and
 * DishColumnAsync.
 */
using Bunit;
using Bunit.Rendering;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>批量等叫 then 起菜 on the order page: the dish waits (is_call_up 1), then is called up (2).</summary>
public partial class PosBusinessJobTests
{
    private const long CallUpTable = 990000000000502;

    /// <summary>批量等叫 with 全选 in its dialog, 确定.</summary>
    private static async Task BatchWaitCallAllAsync(IRenderedComponent<ContainerFragment> root)
    {
        // The operation is started but not awaited yet, because it only completes once the dialog
        // it opens is confirmed below.
        var waited = DishOperationAsync(root, null, "批量等叫");
        root.WaitForAssertion(() => Assert.Contains("Test dishes", root.Find("[data-flag=SelectWaitCallItemsDialog]").TextContent), TimeSpan.FromSeconds(30));
        // Only the first checkbox in the dialog is clicked.
        await root.InvokeAsync(() => root.Find("[data-flag=SelectWaitCallItemsDialog] input[type=checkbox]").Click());
        await root.InvokeAsync(() => root.FindAll("[data-flag=SelectWaitCallItemsDialog] button").First(b => b.TextContent.Trim() == "确定").Click());
        await waited.WaitAsync(TimeSpan.FromSeconds(30));
    }

    [Fact]
    public Task WaitingDishes_CanBeCalledUpOneByOne() => WithDishesAsync(async () =>
    {
        var bill = await OrderedTestDishesAsync(CallUpTable);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        await using var __ = context;

        await BatchWaitCallAllAsync(root);
        await DishOperationAsync(root, "Test rice", "起菜");

        // Noodles stay waiting at 1, while the rice, called up alone, moves to 2.
        Assert.Equal((1, 2), (Convert.ToInt32(await DishColumnAsync(bill, "Test noodles", "is_call_up")), Convert.ToInt32(await DishColumnAsync(bill, "Test rice", "is_call_up"))));
    });
}
