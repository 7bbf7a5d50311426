using System.Text.Json.Nodes;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Cores;
using Newtonsoft.Json;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The tasks the POS's login starts (Login.StartTask), in this process on the fixture's database.
/// </summary>
[Collection(ServiceCollection.Name)]
public class PosLoginTaskTests
{
    private readonly ServiceFixture _service;

    public PosLoginTaskTests(ServiceFixture service) => _service = service;

    /// <summary>
    /// A voice message the host relays (a table call) waits until the login starts the pending voice queue, then plays
    /// (PlayVoiceService logs it where no speech engine is installed).
    /// </summary>
    [Fact]
    public async Task RelayedVoiceMessage_WaitsForLogin_ThenPlays()
    {
        await DbConnectHelper.SaveSettingConnectionString(ConnectionString);
        await DbConnectHelper.Init();
        // the host's addresses, which make this machine the host that plays voices
        Assert.True(await _service.EventuallyAsync(async () => JsonNode.Parse(await ReadConfigAsync("PosGlobalConfig"))?["ServiceIPList"] != null,
            TimeSpan.FromSeconds(15)));
        DataCache.Instance.AddClearCacheTimes();
        var text = $"桌台 T{Guid.NewGuid():N} 有呼叫";
        var log = LogUtil.GetLogFileName("Info", DateTime.Now);
        async Task<bool> Played() => File.Exists(log) && (await File.ReadAllTextAsync(log)).Contains(text);

        await LocalData.LocalMessage.HandleMsg(new InteralMessageVModel
        {
            Data = new InteralMessageDataVModel { BizType = MessageBusinessType.PlayVoice, Data = JsonConvert.SerializeObject(new PlayVoicePayload { Text = text, IsVip = false }) }
        });
        await Task.Delay(1000);
        Assert.False(await Played());

        await LocalData.Tasks.PendingVoiceBroadcastLoopAsync();
        Assert.True(await _service.EventuallyAsync(Played, TimeSpan.FromSeconds(10)));
    }

    /// <summary>
    /// The login's data download replaces base data that the POS has already cached: the downloaded rows are read at once.
    /// </summary>
    [Fact]
    public async Task DataDownload_ReplacesTheCachedBaseData()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath));
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\"}");
        await DbConnectHelper.SaveSettingConnectionString(ConnectionString);
        await DbConnectHelper.Init();
        _ = DataCache.Instance.Specs;
        try
        {
            // the stand-in's spec 701 (stubs/CloudServer/data/sync_bi_spec.json)
            await new SyncDataService().SyncAllData(new SyncDataTypePackage(3, "菜品", "bi_spec"));
            Assert.True(await _service.EventuallyAsync(() => Task.FromResult(DataCache.Instance.Specs.Any(t => t.SpecId == 701)), TimeSpan.FromSeconds(5)));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_spec` WHERE `spec_id` = 701");
        }
    }
}
