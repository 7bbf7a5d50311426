using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The POS's start page ("/"), rendered alone under bUnit with the services MainApp.OnLoad registers
/// (the window itself needs Windows): its real start checks run on the fixture's database and shop.
/// </summary>
[Collection(ServiceCollection.Name)]
public class PosStartTests
{
    [Fact]
    public async Task StartPage_OnTheRegisteredShop_GoesToLogin()
    {
        // the snowflake row the page claims for this machine's POS (SystemService.InitSnowFlake)
        var snowflakeKey = $"SNOWFLAKE_WORKER:{(int)ClientType.PosClient}:{SecurityUtil.ClientId}";
        var snowflakeExisted = await ScalarAsync("SELECT COUNT(*) FROM `pos_system_business_state` WHERE `state_key` = @key", ("@key", snowflakeKey)) is long n && n > 0;
        var workerId = SnowFlakeUtil.WorkerId;
        // the database the page checks first: settings/database.config beside the test
        await DbConnectHelper.SaveSettingConnectionString(ConnectionString);

        await using var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddSingleton<IConfiguration>(new ConfigurationManager());
        context.Services.AddBootstrapBlazor()
            .AddSingleton<KeyService>()
            .AddSingleton<AlertDialog>()
            .AddSingleton<SecondaryDisplayManager>()
            .AddSingleton<IErrorBoundaryLogger, ErrorBoundaryLogger>();
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        var navigated = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        navigation.LocationChanged += (_, e) => navigated.TrySetResult(navigation.ToBaseRelativePath(e.Location));
        try
        {
            context.Render<IndexPage>();

            Assert.Equal("login", await navigated.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }
        finally
        {
            SnowFlakeUtil.WorkerId = workerId;
            if (!snowflakeExisted) await ExecuteAsync("DELETE FROM `pos_system_business_state` WHERE `state_key` = @key", ("@key", snowflakeKey));
        }
    }
}
