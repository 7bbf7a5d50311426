using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.Pages.Snack;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The POS's tables page and the snack page its 快餐 button opens, on a new device (no saved local config), under bUnit with the services MainApp.OnLoad
/// registers, signed in as the fixture's staff member on the fixture's tables, with table and snack ordering on.
/// </summary>
[Collection(ServiceCollection.Name)]
public class TableAndSnackPageTests : IAsyncLifetime
{
    // this class's own table, opened on the handheld
    private const long TableId = 990000000000176;
    private readonly ServiceFixture _service;
    private int _orderingMode;

    public TableAndSnackPageTests(ServiceFixture service) => _service = service;

    public async Task InitializeAsync()
    {
        await DbConnectHelper.SaveSettingConnectionString(ConnectionString);
        await DbConnectHelper.Init();
        // a new device: no local config saved under its serial yet
        await ExecuteAsync("DELETE FROM `pos_local_config` WHERE `device_sn` = @sn", ("@sn", WindowsHelper.GetDeviceSn()));
        await DataCache.Instance.HotReLoad();
        _orderingMode = DataCache.Instance.OnlineConfig.OrderingMode;
        DataCache.Instance.OnlineConfig.OrderingMode = 3;
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TPG', 'Table page', 4, 9200, 1, 1)", ("@id", TableId), ("@floor", FloorId));
    }

    public async Task DisposeAsync()
    {
        DataCache.Instance.OnlineConfig.OrderingMode = _orderingMode;
        await ExecuteAsync("DELETE FROM `bi_dining_table` WHERE `dining_table_id` = @id", ("@id", TableId));
        // the page saves the run mode under this device's serial
        await ExecuteAsync("DELETE FROM `pos_local_config` WHERE `device_sn` = @sn", ("@sn", WindowsHelper.GetDeviceSn()));
    }

    /// <summary>A bUnit context with the services MainApp.OnLoad registers (as PosStartTests).</summary>
    public static BunitContext PosContext()
    {
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddSingleton<IConfiguration>(new ConfigurationManager());
        context.Services.AddBootstrapBlazor()
            .AddSingleton<KeyService>()
            .AddSingleton<AlertDialog>()
            .AddSingleton<SecondaryDisplayManager>()
            .AddSingleton<IErrorBoundaryLogger, ErrorBoundaryLogger>();
        return context;
    }

    /// <summary>The text of this class's table card.</summary>
    private static string Card(IRenderedComponent<DiningTablePage> page) => page.FindAll(".dining-table").Single(c => c.TextContent.Contains("Table page")).TextContent;

    [Fact]
    public async Task NewDevice_ListsTheTables()
    {
        await using var context = PosContext();
        var page = context.Render<DiningTablePage>();

        page.WaitForAssertion(() => Assert.Contains("Table page", page.Markup), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task NewDevice_BarButtonsShowTheirNames()
    {
        await using var context = PosContext();
        var page = context.Render<DiningTablePage>();

        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("button.m-navbar__action-btn").Count), TimeSpan.FromSeconds(20));
        Assert.All(page.FindAll("button.m-navbar__action-btn"), b => Assert.NotEmpty(b.TextContent.Trim()));
    }

    [Fact]
    public async Task TableOpenedOnTheHandheld_ListRefreshesByItself()
    {
        await using var context = PosContext();
        var page = context.Render<DiningTablePage>();
        page.WaitForAssertion(() => Assert.Contains("空闲中", Card(page)), TimeSpan.FromSeconds(20));

        await _service.OpenTableAsync(TableId, await _service.SignInAsync());
        // the refresh comes off the render thread, as from the 60 s timer or the service's table message
        await Task.Run(TableOrderDataManager.ManaulQuery);

        page.WaitForAssertion(() => Assert.DoesNotContain("空闲中", Card(page)), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task SnackButton_OpensTheSnackPage()
    {
        await using var context = PosContext();
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        var page = context.Render<DiningTablePage>();

        // found again on each try: every render of the bar gives its buttons new handlers
        page.WaitForAssertion(() =>
        {
            page.FindAll("button.m-navbar__action-btn").First(b => b.TextContent.Contains("快餐")).Click();
            Assert.EndsWith("snack-orderdish-index", navigation.Uri);
        }, TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task SnackPage_ShowsItsButtons()
    {
        await using var context = PosContext();
        var page = context.Render<SnackOrderDishPage>();

        // the buttons that do not fit the row are in its 更多 popover
        page.WaitForAssertion(() =>
        {
            if (!page.Markup.Contains("挂单")) page.Find(".func-more").Click();
            Assert.Contains("挂单", page.Markup);
        }, TimeSpan.FromSeconds(20));
    }
}
