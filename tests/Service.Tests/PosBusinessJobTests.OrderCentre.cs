/*
 * Tests the order centre on table bills closed on the POS or opened through the handheld path.
 * ShowOrderCentreAsync renders ShopOrderPage for one serial number inside ShowAsync's dialog-host
 * root and returns once the detail panel has a title. CheckedOutTableBillAsync produces a settled
 * bill for that page by running save, cash pay and checkout on the business layer. Each test then
 * reads the page's markup by CSS class or button text. The last test renders the reprint-choice
 * dialog on its own and compares its result with the dish it was given.
 */
using Bunit;
using Bunit.Rendering;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Order;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The order centre (订单, ShopOrderPage) on one bill, as its route /order-shop-order/{SerialNumber} or 订单's /order-index/1/{SerialNumber} opens it: a table bill
/// from the POS or the handheld is a 正餐 bill, whose settled detail offers 反结账.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// Each test uses its own dining-table id, so no two tests' bills share a table.
    /// </summary>
    private const long OrderCentreTable = 990000000000261, HandheldCentreTable = 990000000000262, InvoiceTable = 990000000000263, RouteCentreTable = 990000000003605, RouteCentreLaterTable = 990000000003607;

    /// <summary>The order centre opened on the bill with this serial number; loaded when its detail panel names the bill's table.</summary>
    private static async Task<(BunitContext Context, IRenderedComponent<ContainerFragment> Root)> ShowOrderCentreAsync(string serialNumber)
    {
        // The show callback does nothing, so the returned Closed task is already complete and is
        // dropped. Passing a page also installs ModalScript, so the page's modals open as they
        // would in a browser.
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b =>
        {
            // The frame sequence numbers only need to be fixed within this fragment. SerialNumber
            // is set as the route parameter would set it.
            b.OpenComponent<ShopOrderPage>(0);
            b.AddAttribute(1, nameof(ShopOrderPage.SerialNumber), serialNumber);
            b.CloseComponent();
        });
        // Find throws until the element exists, and WaitForAssertion retries for up to 30 s. An
        // empty title also counts as not loaded.
        root.WaitForAssertion(() => Assert.NotEmpty(root.Find(".detail-panel__title").TextContent.Trim()), TimeSpan.FromSeconds(30));
        return (context, root);
    }

    /// <summary>A table bill opened, paid in cash and checked out on the POS.</summary>
    private async Task<ConsumptionService> CheckedOutTableBillAsync(long tableId)
    {
        // 12.5 is the price of the one dish the opened bill holds. The overpaid checkout test pays
        // 25 for two of them and gets 12.50 back.
        var bill = await OpenTableWithDishAsync(tableId);
        // Saving first turns the cart line into an ordered dish. Only after that is there an
        // amount for the cash pay and the checkout to settle.
        await bill.StandartSaveOrder(SaveParam(), null);
        await bill.CashPay(new CashPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        // PrintSettleBill is left unset here, so these tests depend only on the checkout itself.
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        return bill;
    }

    [Fact]
    public async Task TableBillCheckedOutOnThePos_ShowsAsATableBill_WithReSettle()
    {
        var bill = await CheckedOutTableBillAsync(OrderCentreTable);

        var (context, root) = await ShowOrderCentreAsync(bill.OrderLogic.Consumption.SerialNumber);
        await using var _ = context;

        // The tag's text only has to begin with 正餐. Anything after it is ignored.
        Assert.StartsWith("正餐", root.Find(".order-info-tag").TextContent.Trim());
        // 反结账 is offered only if a button with exactly that trimmed text has rendered.
        Assert.Contains(root.FindAll("button"), b => b.TextContent.Trim() == "反结账");
        // 支付明细 lists the cash pay
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".pay-info__pay-detail-name"), t => t.TextContent.Trim() == "Test cash"), TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task OrderCentreOpenedByTheRouteWithTabAndSerial_ShowsTheBill()
    {
        // A second bill is checked out later. This way the route must find the earlier serial, and
        // the test cannot pass by showing whichever bill is newest.
        var bill = await CheckedOutTableBillAsync(RouteCentreTable);
        await CheckedOutTableBillAsync(RouteCentreLaterTable);

        // /order-index/1/{SerialNumber} of the earlier bill, as 测试订单 navigates (the 交班 and 日结 reminders name the tab alone)
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b =>
        {
            // OrderIndexPage receives both route values as strings: tab "1" and the serial number.
            b.OpenComponent<OrderIndexPage>(0);
            b.AddAttribute(1, "TabIndex", "1");
            b.AddAttribute(2, "DataValue", bill.OrderLogic.Consumption.SerialNumber);
            b.CloseComponent();
        });
        await using var __ = context;
        // The bill has loaded once its serial number appears among the order-info values.
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".order-info__value"), t => t.TextContent.Trim() == bill.OrderLogic.Consumption.SerialNumber), TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task TableBillOpenedOnTheHandheld_ShowsAsATableBill()
    {
        // The handheld path needs its own table row. The id is added to _tables, as the member
        // open-table test does for the table it inserts.
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TPH', 'TPH', 4, 9100, 1, 1)", ("@id", HandheldCentreTable), ("@floor", FloorId));
        _tables.Add(HandheldCentreTable);
        // The table is opened through the service with a fresh sign-in, not through
        // ConsumptionService, so the serial number has to be read from the database.
        var consumptionId = await _service.OpenTableAsync(HandheldCentreTable, await _service.SignInAsync());
        var serialNumber = (string)await ScalarAsync("SELECT `serial_number` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId));

        var (context, root) = await ShowOrderCentreAsync(serialNumber);
        await using var _ = context;

        Assert.StartsWith("正餐", root.Find(".order-info-tag").TextContent.Trim());
    }

    [Fact]
    public async Task SettledBillDetail_ShowsItsInvoiceStatus()
    {
        var bill = await CheckedOutTableBillAsync(InvoiceTable);

        var (context, root) = await ShowOrderCentreAsync(bill.OrderLogic.Consumption.SerialNumber);
        await using var _ = context;

        // Single requires exactly one item labelled 开票状态. It throws if the label is missing or
        // repeated.
        var status = root.FindAll(".pay-info__detail-item").Single(t => t.QuerySelector(".pay-info__label")?.TextContent == "开票状态");
        Assert.Equal("未开票", status.QuerySelector(".pay-info__value")!.TextContent.Trim());
    }

    [Fact]
    public async Task ReprintOfSomeSubItemsOfADish_LeavesTheBillsDishWithAllOfThem()
    {
        // A dish with two sub-items, egg and tofu, that the dialog lists under the dish.
        var (egg, tofu) = (new OrderItemData { Id = 2, ItemName = "Test egg" }, new OrderItemData { Id = 3, ItemName = "Test tofu" });
        var dish = new OrderItemData { Id = 1, ItemName = "Test noodles", ChildItems = [egg, tofu] };
        List<OrderItemData> chosen = null;
        // chosen is assigned only when the dialog returns. The closed task is awaited before
        // chosen is read.
        var (context, root, closed) = await ShowAsync(async alert => chosen = await alert.ShowDialog<ChoiceReprintDishDialog, List<OrderItemData>>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object>
            {
                [nameof(ChoiceReprintDishDialog.ViewModels)] = new List<ChoiceReprintDishViewModel> { new() { OrderItemData = dish, ChildItems = [new() { OrderItemData = egg }, new() { OrderItemData = tofu }] } }
            }
        }));
        await using var _ = context;

        // only the tofu ticked (the boxes: the dish, its egg, its tofu, 全选)
        await root.InvokeAsync(() => root.FindComponents<Checkbox<bool>>()[2].Instance.OnValueChanged(true));
        await ClickAsync(root, "确定");
        await closed.WaitAsync(TimeSpan.FromSeconds(30));

        // The result holds one dish carrying only the ticked tofu, while the dish passed in still
        // has both sub-items. So the dialog builds its own item list and leaves the input's
        // ChildItems as they were.
        Assert.Equal([tofu], Assert.Single(chosen).ChildItems);
        Assert.Equal([egg, tofu], dish.ChildItems);
    }
}
