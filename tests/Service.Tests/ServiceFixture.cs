using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using DALLALIN.RMS.Common;
using MySqlConnector;

namespace Service.Tests;

/// <summary>
/// Seeds the shop and host rows of system_config, runs the cloud stand-in and the local service as
/// processes, and puts everything back at the end.
/// </summary>
public sealed partial class ServiceFixture : IAsyncLifetime
{
    public const string ConnectionString = "Server=127.0.0.1;Port=3306;Database=rms;User ID=rms;Password=rms_pass;";
    // 14 characters: the service's MQTT task connects only for such a code (data/shops.json of the cloud stand-in)
    public const string ShopCode = "S1001000000001";
    public const string ShopKey = "test-shop-key-1001";

    // the service's settings/appconfig.json points at this address
    private const string CloudUrl = "http://127.0.0.1:5080";
    private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(60);
    // the shop as registration writes it (SystemService.SaveRegisterShopInfo), from data/shops.json
    private static readonly (string Key, string Value)[] ShopKeys = { ("ShopCode", ShopCode), ("ShopKey", ShopKey), ("ShopName", "测试门店"), ("OrgId", "1001"), ("BrandId", "10") };
    private static readonly string[] SeededKeys = ShopKeys.Select(t => t.Key).Concat(new[] { "PosGlobalConfig", "ShopSystemConfig" }).ToArray();

    private readonly Dictionary<string, string> _savedValues = new();
    private readonly List<Process> _processes = new();
    private readonly StringBuilder _log = new();
    private Process _service;
    private readonly TaskCompletionSource<int> _listenPort = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private bool _seeded;
    private bool _disposed;

    public HttpClient Http { get; } = new() { Timeout = TimeSpan.FromSeconds(20) };

    public int Port { get; private set; }

    public string BaseUrl => $"http://127.0.0.1:{Port}";

    /// <summary>Port of the printer stand-in; every job it receives is a file in <see cref="PrinterFolder"/>.</summary>
    public int PrinterPort { get; private set; }

    public string PrinterFolder { get; } = Path.Combine(Path.GetTempPath(), "service-tests-printer-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Waits up to <paramref name="timeout"/> for <paramref name="done"/>; false when it never held.
    /// </summary>
    public async Task<bool> EventuallyAsync(Func<Task<bool>> done, TimeSpan timeout)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed < timeout)
        {
            if (await done()) return true;
            await Task.Delay(250);
        }
        return await done();
    }

    /// <summary>
    /// Queues a bill for the service's upload worker and waits until the cloud stand-in has it; then points this process's POS settings at the
    /// test database and the stand-in, as the POS's start page and settings/appconfig.json give them, for the POS's reports to ask.
    /// </summary>
    public async Task UploadForReportsAsync(long consumptionId)
    {
        await ExecuteAsync("INSERT INTO `pos_consumption_sync` (`id`, `consumption_id`, `upload_status`, `status_code`) VALUES (@id, @id, 0, 1)", ("@id", consumptionId));
        Assert.True(await EventuallyAsync(async () =>
            Convert.ToInt32(await ScalarAsync("SELECT `upload_status` FROM `pos_consumption_sync` WHERE `id` = @id", ("@id", consumptionId))) == 1, TimeSpan.FromSeconds(20)));
        Directory.CreateDirectory(Path.GetDirectoryName(DALLALIN.RMS.Business.Infrastructure.ShopConfig.AppConfigFilePath));
        await File.WriteAllTextAsync(DALLALIN.RMS.Business.Infrastructure.ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\"}");
        await DALLALIN.RMS.Business.Dals.DbConnectHelper.SaveSettingConnectionString(ConnectionString);
        await DALLALIN.RMS.Business.Dals.DbConnectHelper.Init();
    }

    public async Task InitializeAsync()
    {
        AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        try
        {
            Port = FreeLoopbackPort();
            await SeedAsync();
            await SnapshotAsync("sync_data_log");
            await SnapshotAsync("pos_system_business_state", "`state_key` = 'MQTT_NETWORK'");
            await StartBrokerAsync();
            await StartCloudAsync();
            PrinterPort = FreeLoopbackPort();
            Start("printer", Dir("PrinterDir"), "PrinterStub.dll", PrinterPort.ToString(), PrinterFolder, FreeLoopbackPort().ToString());
            _service = Start("service", Dir("ServiceDir"), "DALLALIN.RMS.WinService.dll");
            // the port it really listens on, as Kestrel prints it: the service picks it before its
            // database is opened, so it may take 8090 or the next free one instead of the seeded port
            await WaitAsync("service listening", () => Task.FromResult(_listenPort.Task.IsCompleted));
            Port = _listenPort.Task.Result;
            await WaitAsync("GET /api/test", async () =>
                (await Http.GetStringAsync(BaseUrl + "/api/test")).Trim() == "\"ok\"");
            // ready when the host answers signed calls and its start-up pass is done: schema made
            // (after registration) and the port it listens on recorded in PosGlobalConfig
            await WaitAsync("host ready, schema made, port recorded", async () =>
                (int)(await CallAsync("DALLALIN.MPOS.MealPickupScreen.GetConfig"))["status"] == 0
                && await TableExistsAsync("pos_take_number")
                && (string)JsonNode.Parse(await ReadConfigAsync("PosGlobalConfig"))?["WebAPIPort"] == Port.ToString());
            // the base rows go in once the schema is there; the service reads them on first use
            await SeedShopAsync();
        }
        catch
        {
            await DisposeAsync();
            throw;
        }
    }

    public async Task DisposeAsync()
    {
        if (_disposed) return;
        _disposed = true;
        StopProcesses();
        AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
        await StopBrokerAsync();
        if (_seeded) await RestoreAsync();
        await RestoreSnapshotsAsync();
        if (Directory.Exists(PrinterFolder)) Directory.Delete(PrinterFolder, true);
        Http.Dispose();
    }

    #region calls

    /// <summary>
    /// POST /api with the sign the service checks: lowercase MD5 of ShopCode + sorted key/value pairs
    /// (app_key, data when not null, format, name, timestamp, version) + ShopCode.
    /// </summary>
    public async Task<JsonObject> CallAsync(string name, string data = null, DateTime? timestamp = null, string sign = null,
        IDictionary<string, string> headers = null)
    {
        var ts = (timestamp ?? DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
        var pairs = new SortedDictionary<string, string>(StringComparer.Ordinal)
        {
            ["app_key"] = ShopKey, ["format"] = "json", ["name"] = name, ["timestamp"] = ts, ["version"] = "1.0"
        };
        if (data != null) pairs["data"] = data;
        var source = ShopCode + string.Concat(pairs.Select(p => p.Key + p.Value)) + ShopCode;
        sign ??= Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();

        var body = new JsonObject
        {
            ["shop_key"] = ShopKey, ["name"] = name, ["data"] = data, ["version"] = "1.0",
            ["format"] = "json", ["timestamp"] = ts, ["sign"] = sign
        };
        using var request = new HttpRequestMessage(HttpMethod.Post, BaseUrl + "/api")
        {
            Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")
        };
        foreach (var header in headers ?? new Dictionary<string, string>()) request.Headers.Add(header.Key, header.Value);
        using var response = await Http.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!.AsObject();
    }

    public static async Task<MySqlConnection> OpenDbAsync()
    {
        var connection = new MySqlConnection(ConnectionString);
        await connection.OpenAsync();
        return connection;
    }

    public static async Task<int> ExecuteAsync(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = await OpenDbAsync();
        await using var command = new MySqlCommand(sql, connection);
        foreach (var (parameterName, value) in parameters) command.Parameters.AddWithValue(parameterName, value ?? DBNull.Value);
        return await command.ExecuteNonQueryAsync();
    }

    #endregion

    #region database

    private async Task SeedAsync()
    {
        // on a fresh database the service makes its schema only once the shop is registered here
        await ExecuteAsync("CREATE TABLE IF NOT EXISTS `system_config` (`key` varchar(255) NOT NULL, `value` longtext DEFAULT NULL, " +
                           "`remark` longtext DEFAULT NULL, PRIMARY KEY (`key`)) DEFAULT CHARSET=utf8mb4");
        await using (var connection = await OpenDbAsync())
        await using (var command = new MySqlCommand($"SELECT `key`, `value` FROM `system_config` WHERE `key` IN ({string.Join(", ", SeededKeys.Select((_, i) => "@k" + i))})", connection))
        {
            for (var i = 0; i < SeededKeys.Length; i++) command.Parameters.AddWithValue("@k" + i, SeededKeys[i]);
            await using var reader = await command.ExecuteReaderAsync();
            while (await reader.ReadAsync()) _savedValues[reader.GetString(0)] = reader.IsDBNull(1) ? null : reader.GetString(1);
        }

        _seeded = true;
        var hostConfig = new JsonObject { ["ApiRunFlag"] = SecurityUtil.ClientId, ["WebAPIPort"] = Port.ToString() };
        foreach (var (key, value) in ShopKeys) await UpsertConfigAsync(key, value);
        await UpsertConfigAsync("PosGlobalConfig", hostConfig.ToJsonString());
        // shifts on: every job but login and opening a shift needs the open shift
        await UpsertConfigAsync("ShopSystemConfig", new JsonObject { ["IsOpenHandover"] = 1 }.ToJsonString());
    }

    private static Task UpsertConfigAsync(string key, string value) =>
        ExecuteAsync("INSERT INTO `system_config` (`key`, `value`) VALUES (@key, @value) ON DUPLICATE KEY UPDATE `value` = @value",
            ("@key", key), ("@value", value));

    private async Task RestoreAsync()
    {
        await CleanShopAsync();
        foreach (var key in SeededKeys)
        {
            if (_savedValues.TryGetValue(key, out var value)) await UpsertConfigAsync(key, value);
            else await ExecuteAsync("DELETE FROM `system_config` WHERE `key` = @key", ("@key", key));
        }
    }

    public static async Task<string> ReadConfigAsync(string key)
    {
        await using var connection = await OpenDbAsync();
        await using var command = new MySqlCommand("SELECT `value` FROM `system_config` WHERE `key` = @key", connection);
        command.Parameters.AddWithValue("@key", key);
        return await command.ExecuteScalarAsync() as string ?? "null";
    }

    private static async Task<bool> TableExistsAsync(string table)
    {
        await using var connection = await OpenDbAsync();
        await using var command = new MySqlCommand(
            "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table", connection);
        command.Parameters.AddWithValue("@table", table);
        return Convert.ToInt32(await command.ExecuteScalarAsync()) > 0;
    }

    #endregion

    #region processes

    private async Task StartCloudAsync()
    {
        var cloud = Start("cloud", Dir("CloudDir"), "CloudServer.dll", "--urls", CloudUrl);
        // any HTTP answer means it listens; if the address was already taken by another copy of the
        // stand-in, that copy answers the same way
        await WaitAsync("cloud stand-in", async () =>
        {
            using var response = await Http.GetAsync(CloudUrl + "/");
            return true;
        });
        if (cloud.HasExited) Log($"cloud stand-in exited ({cloud.ExitCode}); another one answers at {CloudUrl}");
    }

    private Process Start(string tag, string dir, string dll, params string[] args)
    {
        var path = Path.Combine(dir, dll);
        if (!File.Exists(path)) throw new FileNotFoundException($"{tag}: {path} is not built", path);
        var info = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        info.ArgumentList.Add(path);
        foreach (var a in args) info.ArgumentList.Add(a);
        info.Environment.Remove("ASPNETCORE_URLS");
        info.Environment.Remove("ASPNETCORE_HTTP_PORTS");
        info.Environment["DOTNET_CLI_TELEMETRY_OPTOUT"] = "1";

        var process = new Process { StartInfo = info };
        process.OutputDataReceived += (_, e) => { if (e.Data != null) Log(tag + ": " + e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) Log(tag + "! " + e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        lock (_processes) _processes.Add(process);
        return process;
    }

    private void StopProcesses()
    {
        lock (_processes)
        {
            foreach (var process in _processes)
            {
                try
                {
                    if (!process.HasExited)
                    {
                        process.Kill(entireProcessTree: true);
                        process.WaitForExit(5000);
                    }
                }
                catch (InvalidOperationException)
                {
                    // already gone
                }
                process.Dispose();
            }
            _processes.Clear();
        }
    }

    private void OnProcessExit(object sender, EventArgs e) => StopProcesses();

    private async Task WaitAsync(string what, Func<Task<bool>> ready)
    {
        var watch = Stopwatch.StartNew();
        Exception last = null;
        while (watch.Elapsed < StartTimeout)
        {
            if (_service is { HasExited: true }) throw new InvalidOperationException($"service exited ({_service.ExitCode}) before {what}\n{LogTail()}");
            try
            {
                if (await ready()) return;
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or MySqlException)
            {
                last = ex;
            }
            await Task.Delay(250);
        }
        throw new TimeoutException($"no {what} within {StartTimeout.TotalSeconds}s: {last?.Message}\n{LogTail()}");
    }

    private void Log(string line)
    {
        var listening = Regex.Match(line, @"^service: +Now listening on: http://\S+:(\d+)");
        if (listening.Success) _listenPort.TrySetResult(int.Parse(listening.Groups[1].Value));
        lock (_log)
        {
            _log.AppendLine(line);
            if (_log.Length > 20000) _log.Remove(0, _log.Length - 20000);
        }
    }

    private string LogTail()
    {
        lock (_log) return _log.ToString();
    }

    private static string Dir(string key) =>
        Path.GetFullPath(typeof(ServiceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value!);

    private static int FreeLoopbackPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    #endregion
}

[CollectionDefinition(Name)]
public sealed class ServiceCollection : ICollectionFixture<ServiceFixture>
{
    public const string Name = "service";
}
