using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.Snack;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The snack page's bars: its navigation bar's 更多 list and its function bar's 挂单/取单; and the 押金 dialog of a table bill.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long DepositFeeTable = 990000000000265;

    /// <summary>The function bar's 挂单 button (in its 更多 popover when the row is full), which shows the count of hung bills.</summary>
    private static IElement HangButton(IRenderedComponent<ContainerFragment> root)
    {
        if (!root.FindAll(".shortcut__item").Any(t => t.TextContent.StartsWith("挂单"))) root.Find(".func-more").Click();
        return root.FindAll(".shortcut__item").First(t => t.TextContent.StartsWith("挂单"));
    }

    [Fact]
    public async Task NewDevice_SnackPageMoreListsTheNavigationItems()
    {
        await ExecuteAsync("DELETE FROM `pos_local_config` WHERE `device_sn` = @sn", ("@sn", WindowsHelper.GetDeviceSn()));
        DataCache.Instance.ClearAll();
        var (context, root, _) = await ShowSnackPageAsync();
        await using var __ = context;

        Assert.Contains(root.FindAll(".m-navbar__action-bs-dropdown-item"), t => t.TextContent.Trim() == "沽清");
    }

    [Fact]
    public Task SnackHangBill_ThenTakeItBack_PutsTheDishBackInTheCart() => WithDishesAsync(async () =>
    {
        var (context, root, bill) = await ShowSnackPageAsync();
        await using var __ = context;
        await root.InvokeAsync(() => root.FindAll(".product").First(d => d.TextContent.Contains("Test noodles")).ClickAsync(new MouseEventArgs())).WaitAsync(TimeSpan.FromSeconds(30));
        root.WaitForAssertion(() => Assert.DoesNotContain("当前购物车为空", root.Markup));

        await root.InvokeAsync(() => HangButton(root).ClickAsync(new MouseEventArgs())).WaitAsync(TimeSpan.FromSeconds(30));
        root.WaitForAssertion(() => Assert.Contains("当前购物车为空", root.Markup), TimeSpan.FromSeconds(10));
        Track(bill());
        // with the cart empty the same button opens the 取单 dialog (its click returns when the dialog closes)
        _ = root.InvokeAsync(() => HangButton(root).ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.NotEmpty(root.FindAll("button").Where(b => b.TextContent.Trim() == "取单")), TimeSpan.FromSeconds(10));
        await root.InvokeAsync(() => root.FindAll("button").First(b => b.TextContent.Trim() == "取单").ClickAsync(new MouseEventArgs())).WaitAsync(TimeSpan.FromSeconds(30));

        root.WaitForAssertion(() => Assert.DoesNotContain("当前购物车为空", root.Markup), TimeSpan.FromSeconds(10));
        var service = root.FindComponent<OrderDishDialogComp>().Instance.ParentContainer.Service;
        Assert.Contains(service.OrderLogic.GetShopCartItems(), t => t.ItemName == "Test noodles");
        // the device's snack bill is left with an empty cart, as the next snack test takes it
        await service.ClearShopCart();
    });

    [Fact]
    public async Task TableBillDepositDialog_ShowsTheShopsDepositRule()
    {
        var bill = await OpenTableWithDishAsync(DepositFeeTable);
        await bill.StandartSaveOrder(SaveParam(), null);

        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<PrepareAmountDialog, DialogResult>(new DialogCompOption
        {
            ComponentParamters = new() { [nameof(PrepareAmountDialog.OrderLogic)] = bill.OrderLogic }
        }));
        await using var __ = context;

        root.WaitForAssertion(() => Assert.Contains("收取￥", root.Find(".service__desc").TextContent), TimeSpan.FromSeconds(10));
    }
}
