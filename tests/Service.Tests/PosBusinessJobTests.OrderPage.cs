/*
 * Holds the order page's tests and the rendering helpers the other test files share. ShowAsync
 * builds a fresh bUnit context with the services, a BootstrapBlazorRoot and seven DialogComp
 * hosts, then runs a show callback on the renderer's dispatcher. ShowOrderPageAsync and
 * ShowOrderCentreAsync build on it. ModalScript stands in for BootstrapBlazor's modal script when
 * a page is rendered. WithDishesAsync inserts two dishes and clears DataCache before and after the
 * test it wraps. Tests either drive ConsumptionService directly and check rows with ScalarAsync,
 * or click buttons found by text through Button and ClickAsync.
 */
using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.PreOrderMenu;
using DALLALIN.RMS.POS.Pages.Snack;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Microsoft.JSInterop.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The order page's jobs: through the business layer, and on the page itself as the table page opens it
/// (UIHelper.StandardOrderDish), under bUnit with the services MainApp registers and Main's dialog hosts.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// DishTypeId, RiceDishId and SpecId are the row ids WithDishesAsync inserts and then deletes
    /// by. The other constants are one table per test.
    /// </summary>
    private const long OrderPageTable = 990000000000164, ListPageTable = 990000000000165, SavePageTable = 990000000000166,
        AddDishPageTable = 990000000000167, OverflowTable = 990000000000168, SettleBillTable = 990000000000169, DishTypeId = 990000000000133, RiceDishId = 990000000000134,
        SpecId = 990000000000132;

    [Fact]
    public async Task OpenedTable_HasAStatusTheOrderPageEdits()
    {
        var bill = await OpenTableWithDishAsync(OrderPageTable);

        // OrderDishPage edits only an order that is being eaten (AlreadyEat) or pre-settled (PrePay)
        Assert.Equal(DiningOrderStatus.AlreadyEat, bill.OrderLogic.MainOrder.Order.OrderStatus);
        // The saved pos_order row is checked as well as the in-memory order, so the status has
        // also been written to the database.
        Assert.Equal((int)DiningOrderStatus.AlreadyEat, Convert.ToInt32(await ScalarAsync(
            "SELECT `order_status` FROM `pos_order` WHERE `consumption_id` = @id", ("@id", bill.OrderLogic.Consumption.Id))));
    }

    [Fact]
    public async Task CheckoutWithThePrintSettleBillSwitch_WritesTheSettlementTicket()
    {
        var bill = await OpenTableWithDishAsync(SettleBillTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        await bill.CashPay(new CashPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());

        // With PrintSettleBill set, checkout records a settlement ticket.
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test", PrintSettleBill = true });

        // Exactly one print record of type Checkout for this serial number: none, or a duplicate,
        // fails.
        Assert.Equal(1L, Convert.ToInt64(await ScalarAsync("SELECT COUNT(*) FROM `pos_print_order_record` WHERE `serial_number` = @serial AND `print_ticket_type` = @type",
            ("@serial", bill.OrderLogic.Consumption.SerialNumber), ("@type", (int)PrintTicketType.Checkout))));
    }

    /// <summary>
    /// Shows a POS dialog beside Main's seven dialog hosts, under bUnit with the services MainApp registers; returns the
    /// context, the rendered root and the dialog's task, done when it closes. The first render runs inside the show call:
    /// an endless render loop never returns from it (the context is then left undisposed, its renderer still busy).
    /// A <paramref name="page"/> renders inside the root as Main's router does, and its modals' script answers as the browser's.
    /// </summary>
    private static async Task<(BunitContext Context, IRenderedComponent<ContainerFragment> Root, Task Closed)> ShowAsync(Func<AlertDialog, Task> show, RenderFragment page = null)
    {
        // Each call gets its own context, and the caller disposes it.
        var context = new BunitContext();
        // In loose mode, a script call with no handler returns a default value instead of failing
        // the render.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddSingleton<IConfiguration>(new ConfigurationManager());
        // AlertDialog is a singleton, so the show callback and the dialog hosts share one
        // instance.
        context.Services.AddBootstrapBlazor().AddSingleton<KeyService>().AddSingleton<AlertDialog>()
            .AddSingleton<SecondaryDisplayManager>().AddSingleton<IErrorBoundaryLogger, ErrorBoundaryLogger>();
        // Registered before the first render, so the modal's init calls already reach it.
        if (page != null) context.JSInterop.AddInvocationHandler(new ModalScript(context.Renderer.Dispatcher));
        WindowsHelper.SetIServiceProvider(context.Services);
        var root = context.Render(b =>
        {
            b.OpenComponent<BootstrapBlazorRoot>(0);
            b.AddAttribute(1, nameof(BootstrapBlazorRoot.ChildContent), page);
            b.CloseComponent();
            // Seven DialogComp hosts follow the root, as in Main. Reusing one sequence number
            // inside the loop still adds a separate host each time.
            for (var i = 0; i < 7; i++)
            {
                b.OpenComponent<DialogComp>(1);
                b.CloseComponent();
            }
        });
        Task closed = null;
        // Task.Run keeps a render that never returns from blocking the test forever; WaitAsync
        // throws after 30 s instead. closed is the callback's own task, which is not awaited here,
        // so it completes when the dialog closes.
        await Task.Run(() => root.InvokeAsync(() => { closed = show(context.Services.GetRequiredService<AlertDialog>()); })).WaitAsync(TimeSpan.FromSeconds(30));
        return (context, root, closed);
    }

    /// <summary>What the browser does for BootstrapBlazor's modal script: a modal shown or hidden calls back its ShownCallback or CloseCallback.</summary>
    private sealed class ModalScript : JSRuntimeInvocationHandler
    {
        /// <summary>
        /// Modals are keyed by the id that is the first argument of their init call.
        /// </summary>
        private readonly Dictionary<string, Modal> _modals = new();
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Matches only init or execute calls with at least two arguments. It is not a catch-all
        /// handler.
        /// </summary>
        public ModalScript(Dispatcher dispatcher) : base(i => i.Identifier is "init" or "execute" && i.Arguments.Count > 1, false)
        {
            _dispatcher = dispatcher;
            // The void result is set up front, so every matched call completes at once.
            SetVoidResult();
        }

        protected override Task<IJSVoidResult> HandleAsync(JSRuntimeInvocation invocation)
        {
            var id = (string)invocation.Arguments[0];
            // Init passes the modal's .NET reference and records the modal. Execute then passes
            // "show" or another action; "show" calls ShownCallback and anything else calls
            // CloseCallback. The callback runs later through the dispatcher, outside this handler.
            if (invocation.Arguments[1] is DotNetObjectReference<BootstrapModuleComponentBase> { Value: Modal modal }) _modals[id] = modal;
            else if (_modals.TryGetValue(id, out var shown))
                _ = Task.Run(() => _dispatcher.InvokeAsync(Equals(invocation.Arguments[1], "show") ? shown.ShownCallback : shown.CloseCallback));
            return base.HandleAsync(invocation);
        }
    }

    /// <summary>The bill on the order page, or its settle view, as the table page opens it; loaded when the title names the table.</summary>
    private static async Task<(BunitContext Context, IRenderedComponent<ContainerFragment> Root, Task Closed)> ShowOrderPageAsync(ConsumptionService bill, bool settle)
    {
        var page = await ShowAsync(alert => UIHelper.StandardOrderDish(alert, bill.OrderLogic.MainOrder.Order, settle));
        // The page has loaded once the navbar title contains the order's table name.
        page.Root.WaitForAssertion(() => Assert.Contains(bill.OrderLogic.MainOrder.Order.DisplayTableName, page.Root.Find(".m-navbar__title").TextContent), TimeSpan.FromSeconds(30));
        return page;
    }

    /// <summary>Runs <paramref name="test"/> with two dishes in the database: Test noodles (code TN1) and Test rice (TR1), a bowl of each at 12.50.</summary>
    private static async Task WithDishesAsync(Func<Task> test)
    {
        await ExecuteAsync("INSERT INTO `bi_dish_type` (`id`, `dish_type_id`, `dish_type_name`, `status_code`) VALUES (@type, @type, 'Test dishes', 1)", ("@type", DishTypeId));
        await ExecuteAsync("INSERT INTO `bi_spec` (`id`, `spec_id`, `spec_name`, `status_code`) VALUES (@spec, @spec, 'Bowl', 1)", ("@spec", SpecId));
        // Noodles reuses the shared Noodles dish id, so it can stand in for the dish
        // OpenTableWithDishAsync orders.
        foreach (var (id, name, code) in new[] { (Noodles.Dish.DishId, "Test noodles", "TN1"), (RiceDishId, "Test rice", "TR1") })
        {
            await ExecuteAsync("INSERT INTO `bi_dish` (`id`, `dish_id`, `dish_type_id`, `dish_name`, `dish_serial`, `mnemonic_code`, `dish_alias`, `is_enable`, `dish_property`, `is_all_sale_channels`, `extra_config_json`, `status_code`) " +
                               "VALUES (@dish, @dish, @type, @name, @code, '', '', 1, 1, 1, '{\"IsAllowAloneSale\":1}', 1)", ("@dish", id), ("@type", DishTypeId), ("@name", name), ("@code", code));
            // Each spec map id is the dish id plus 100000. For example, RiceDishId 990000000000134
            // gives 990000000100134, used as both map id and dish_spec_id.
            await ExecuteAsync("INSERT INTO `bi_dish_spec_map` (`id`, `spec_id`, `dish_id`, `dish_spec_id`, `is_default`, `dish_price`, `status_code`) VALUES (@map, @spec, @dish, @map, 1, 12.5, 1)",
                ("@map", id + 100000), ("@spec", SpecId), ("@dish", id));
        }
        // The cache is cleared so pages load the new rows. It is cleared again in the finally
        // block, so later tests no longer see these dishes.
        DataCache.Instance.ClearAll();
        try
        {
            await test();
        }
        finally
        {
            // Rows are deleted in reverse order of insertion: spec maps, then spec, dishes, and
            // dish type.
            await ExecuteAsync("DELETE FROM `bi_dish_spec_map` WHERE `spec_id` = @spec", ("@spec", SpecId));
            await ExecuteAsync("DELETE FROM `bi_spec` WHERE `spec_id` = @spec", ("@spec", SpecId));
            await ExecuteAsync("DELETE FROM `bi_dish` WHERE `dish_type_id` = @type", ("@type", DishTypeId));
            await ExecuteAsync("DELETE FROM `bi_dish_type` WHERE `dish_type_id` = @type", ("@type", DishTypeId));
            DataCache.Instance.ClearAll();
        }
    }

    /// <summary>
    /// Returns the first button, pay button or payment method whose trimmed text matches exactly,
    /// or null if none does.
    /// </summary>
    private static IElement Button(IRenderedComponent<ContainerFragment> root, string text) =>
        root.FindAll("button, .pay-btns__item, .payment__method-item").FirstOrDefault(b => b.TextContent.Trim() == text);

    private static Task ClickAsync(IRenderedComponent<ContainerFragment> root, string text)
    {
        // Waits with WaitForAssertion's default timeout until the button exists, then clicks it on
        // the dispatcher. The click must finish within 30 s, so a click that waits for a dialog to
        // close cannot use this.
        root.WaitForAssertion(() => Assert.NotNull(Button(root, text)));
        return root.InvokeAsync(() => Button(root, text).ClickAsync(new MouseEventArgs())).WaitAsync(TimeSpan.FromSeconds(30));
    }

    [Fact]
    public Task OrderPage_OpensWithTheDishesOfTheDatabase() => WithDishesAsync(async () =>
    {
        var bill = await OpenTableWithDishAsync(ListPageTable);

        var (context, root, closed) = await ShowOrderPageAsync(bill, false);
        await using var _ = context;

        // The dialog has not closed, so the page stayed open after loading.
        Assert.False(closed.IsCompleted);
        root.WaitForAssertion(() => Assert.Contains("Test rice", root.FindComponent<DishDataListComp>().Markup));
    });

    [Fact]
    public Task PreOrderMenu_ListsDishes_AndItsSearchFiltersThem() => WithDishesAsync(async () =>
    {
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<EditPreOrderMenuDialog, EditPreOrderMenuDialogResult>(new DialogCompOption { FullScreen = true }));
        await using var __ = context;
        root.WaitForAssertion(() => Assert.Contains("Test rice", root.FindComponent<DishDataListComp>().Markup), TimeSpan.FromSeconds(30));

        // Input raises the search box's input event with the keyword.
        root.Find(".m-navbar-search .dallalin-input__input").Input("noodles");

        // which fields match follows the terminal's search settings: only what the keyword filters is checked
        root.WaitForAssertion(() => Assert.DoesNotContain("Test rice", root.FindComponent<DishDataListComp>().Markup));
    });

    [Fact]
    public async Task SavingWithNothingToOrder_IsRefused_AndThePageStays()
    {
        var bill = await OpenTableWithDishAsync(SavePageTable);
        // the dish taken out of the cart again
        await bill.ReturnOrderItem(new ReturnOrderItemParamVModel { ItemIdNumMaps = { [bill.OrderLogic.GetShopCartItems()[0].Id] = 1 } });
        var (context, root, closed) = await ShowOrderPageAsync(bill, false);
        await using var _ = context;

        // 下单 with an empty cart.
        await ClickAsync(root, "下单");

        // The dialog is still open, so the save was refused without leaving the page.
        Assert.False(closed.IsCompleted);
    }

    [Fact]
    public async Task AddingDishesOnTheSettleView_ReturnsToOrdering()
    {
        var bill = await OpenTableWithDishAsync(AddDishPageTable);
        // settle is true, so the page opens on its settle view.
        var (context, root, _) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;

        await ClickAsync(root, "加菜");

        // After 加菜, the dish list shows again, exactly once.
        root.WaitForAssertion(() => Assert.Single(root.FindComponents<DishDataListComp>()));
    }

    [Fact]
    public async Task CheckoutOfAnOverpaidBill_RefundsTheOverflow()
    {
        var bill = await OpenTableWithDishAsync(OverflowTable);
        // A second bowl, so the bill comes to 2 × 12.50 = 25.
        await bill.AddToShopCart(Dish(1));
        await bill.StandartSaveOrder(SaveParam(), null);
        await bill.CashPay(new CashPayParamVModel { Amount = 25m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        // one of the two bowls goes back after paying: 12.50 paid too much
        await bill.ReturnOrderItem(new ReturnOrderItemParamVModel { ItemIdNumMaps = { [bill.OrderLogic.OrderItems.First(t => !t.IsShopCart).Id] = 1 }, OperatorId = StaffId, OperatorName = "Service test" });
        var (context, root, _) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;

        await ClickAsync(root, "退回溢收，确定结账");

        // IFNULL turns "no refund rows" into 0, so a missing refund fails on the amount rather
        // than on null. The refund is 25 paid minus 12.50 still owed.
        Assert.Equal(12.5m, Convert.ToDecimal(await ScalarAsync("SELECT IFNULL(SUM(`refund_amount`), 0) FROM `pos_consumption_pay_refund` WHERE `consumption_id` = @id", ("@id", bill.OrderLogic.Consumption.Id))));
        Assert.Equal((int)DiningOrderStatus.ClearPaid, await StatusAsync(bill.OrderLogic.Consumption.Id));
    }

    [Fact]
    public Task SnackCheckoutInCash_SettlesTheBill_AndThePageStartsANewOne() => WithDishesAsync(async () =>
    {
        await _service.SignInAsync(); // the shift is open
        DataCache.Instance.OnlineConfig.OrderingMode = 3;
        // The page runs as the test staff member, logged in through the account service.
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        // what ErrorBoundaryLogger logged so far
        var log = LogUtil.GetLogFileName("Error", DateTime.Now);
        // Split gives one more piece than the marker has occurrences: two entries give 3, and a
        // missing file gives 0. Only the difference before and after the test is compared.
        int BoundaryErrors() => File.Exists(log) ? File.ReadAllText(log).Split("] ErrorBoundary").Length : 0;
        var boundaryErrors = BoundaryErrors();
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<SnackOrderDishPage>(0); b.CloseComponent(); });
        await using var __ = context;
        // 0 while the dialog has no service yet.
        long Bill() => root.FindComponent<OrderDishDialogComp>().Instance.ParentContainer.Service?.OrderLogic.Consumption.Id ?? 0;
        // loaded: the page holds a bill and its loading dialog has closed
        root.WaitForAssertion(() => Assert.False(Bill() == 0 || root.Markup.Contains("订单加载中")), TimeSpan.FromSeconds(30));
        var settled = Bill();
        // The first bill is tracked as soon as it is known.
        Track(settled);

        // a user's tap in the page's first 100 ms is ignored (OrderDishHelper)
        await Task.Delay(100);
        await root.InvokeAsync(() => root.FindAll(".product").First(d => d.TextContent.Contains("Test noodles")).ClickAsync(new MouseEventArgs()));
        await ClickAsync(root, "去结账");
        // the cash dialog's click returns when the dialog closes
        root.WaitForAssertion(() => Assert.NotNull(Button(root, "Test cash")));
        // Not awaited: this click returns only when the cash dialog closes, which needs the clicks
        // below.
        _ = root.InvokeAsync(() => Button(root, "Test cash").ClickAsync(new MouseEventArgs()));
        await ClickAsync(root, "收款");
        await ClickAsync(root, "结账");

        // A new bill id, neither 0 nor the settled one, shows the page has started the next bill.
        root.WaitForAssertion(() => Assert.DoesNotContain(Bill(), new[] { 0, settled }), TimeSpan.FromSeconds(30));
        Track(Bill());
        Assert.Equal((int)DiningOrderStatus.ClearPaid, await StatusAsync(settled));
        root.WaitForAssertion(() => Assert.Contains("当前购物车为空", root.Markup));
        // Checkout added no new ErrorBoundary entries to the error log.
        Assert.Equal(boundaryErrors, BoundaryErrors());
    });
}
