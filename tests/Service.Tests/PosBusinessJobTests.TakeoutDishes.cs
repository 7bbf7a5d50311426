using Bunit;
using DALLALIN.RMS.POS.Pages.Order;

namespace Service.Tests;

/// <summary>
/// 第三方外卖 shows the dishes of the takeout's bill, which the cloud made (the order's ConsumptionId) and the takeout sync downloads with it:
/// 7701's 鱼香肉丝 and three 米饭.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public Task TakeoutOrderFromThePlatform_ShowsTheDishesOfItsBill() => AfterPushedOrdersSyncAsync(async () =>
    {
        Track(77010);
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<ThirdTakeoutPage>(0); b.CloseComponent(); });
        await using var __ = context;

        root.WaitForAssertion(() => Assert.Equal("菜品总数：4", root.Find(".dish-card__dish-count").TextContent.Trim()), TimeSpan.FromSeconds(30));
    });
}
