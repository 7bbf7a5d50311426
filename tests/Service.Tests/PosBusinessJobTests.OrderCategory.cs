/*
 * Checks order categories in two places. First, OrderBusiness.QueryOrders is run against a table
 * bill opened through _service, as the handheld would open it, and against a POS snack bill.
 * Second, in ShopOrderPage's filter dialog, choosing 快餐 must show up as the page's search
 * condition. Each bill is looked up by its own serial number, so other bills in the database do
 * not affect the result.
 */
using Bunit;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.POS.Pages.Order;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 订单 → 更多筛选 → 订单类别: 正餐 are the table bills (the POS's and the handheld's), 快餐 the snack bills.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long CategoryTable = 990000000000422;

    [Fact]
    public async Task OrderCategory_TableListsAHandheldTableBill_SnackASnackBill()
    {
        // Inserts the table and adds it to _tables, as the other table tests do.
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TPC', 'TPC', 4, 9100, 1, 1)", ("@id", CategoryTable), ("@floor", FloorId));
        _tables.Add(CategoryTable);
        // The handheld path: _service signs in and opens the table, returning the bill id that is
        // checked below.
        var tableBill = await _service.OpenTableAsync(CategoryTable, await _service.SignInAsync());
        var snack = (await OrderService.CreatePOSSnackSettle(DevicePrefix + "pos-category", TerminalId)).OrderLogic.Consumption;
        // Track registers the snack bill's id, as in the other snack tests.
        Track(snack.Id);

        // the order page's query, on the bill's number
        async Task<List<long>> ListedAsync(OrderPropertyType category, long id) =>
            (await new OrderBusiness().QueryOrders(new ShopOrderFilterViewModel { OrderTypeList = { (int)category } },
                (string)await ScalarAsync("SELECT `serial_number` FROM `pos_consumption` WHERE `id` = @id", ("@id", id)), 1, 0, 1, 10)).Item1.Select(t => t.Id).ToList();

        // Only membership is asserted, so the query may list other bills as well.
        Assert.Contains(tableBill, await ListedAsync(OrderPropertyType.Standard, tableBill));
        Assert.Contains(snack.Id, await ListedAsync(OrderPropertyType.Snack, snack.Id));
    }

    [Fact]
    public async Task OrderFilterDialog_Snack_IsTheOrderPagesSnackCategory()
    {
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<ShopOrderPage>(0); b.CloseComponent(); });
        await using var __ = context;
        // the filter's click returns when its dialog closes
        _ = root.InvokeAsync(() => root.FindAll("button").First(b => b.TextContent.Trim() == "更多筛选").ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".filter-form__option"), t => t.TextContent.Trim() == "快餐"), TimeSpan.FromSeconds(30));

        // Awaited, because choosing an option completes while the dialog stays open.
        await root.InvokeAsync(() => root.FindAll(".filter-form__option").First(t => t.TextContent.Trim() == "快餐").ClickAsync(new MouseEventArgs()));
        // Confirming closes the dialog, which lets the discarded filter click finish and the page
        // apply 快餐.
        await root.InvokeAsync(() => root.FindAll("button").First(b => b.TextContent.Trim() == "确定").ClickAsync(new MouseEventArgs()));

        // The page's condition text must now show the chosen category.
        root.WaitForAssertion(() => Assert.Equal("快餐", root.Find(".search-condition__text-value").TextContent.Trim()), TimeSpan.FromSeconds(30));
    }
}
