using System.Collections.Concurrent;
using System.Net;
using MQTTnet;
using MQTTnet.Server;
using MySqlConnector;

namespace Service.Tests;

/// <summary>
/// The MQTT broker the service connects to (MQTTnet's own server on the address the cloud stand-in's
/// shop names, 127.0.0.1:1883), the messages the service publishes to it, and the rows its
/// broker-driven work writes, put back at the end.
/// </summary>
public sealed partial class ServiceFixture
{
    // data/shops.json of the cloud stand-in: "Mqtt": { "host": "127.0.0.1", "port": 1883 }
    private const int MqttPort = 1883;

    private MqttServer _broker;

    // rows the broker-driven work writes (sync times, the network state), saved before the service starts
    private readonly List<(string Table, string Where, List<Dictionary<string, object>> Rows)> _snapshots = new();

    /// <summary>Messages the service published to the broker, in order: (topic, payload).</summary>
    public ConcurrentQueue<(string Topic, string Payload)> Published { get; } = new();

    /// <summary>Sends a message to the service's subscriptions through the broker.</summary>
    public Task PublishToServiceAsync(string topic, string payload) =>
        (_broker ?? throw new InvalidOperationException($"no MQTT broker of the tests on port {MqttPort}")).InjectApplicationMessage(new InjectedMqttApplicationMessage(
            new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload).Build()) { SenderClientId = "service-tests" });

    private async Task StartBrokerAsync()
    {
        var factory = new MqttServerFactory();
        var options = factory.CreateServerOptionsBuilder()
            .WithDefaultEndpoint().WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(MqttPort).Build();
        _broker = factory.CreateMqttServer(options);
        _broker.InterceptingPublishAsync += e =>
        {
            Published.Enqueue((e.ApplicationMessage.Topic, e.ApplicationMessage.ConvertPayloadToString()));
            return Task.CompletedTask;
        };
        try
        {
            await _broker.StartAsync();
        }
        catch (Exception ex)
        {
            // the port is taken (another broker, or another run of these tests): only the MQTT tests fail
            Log($"MQTT broker not started on port {MqttPort}: {ex.Message}");
            _broker.Dispose();
            _broker = null;
        }
    }

    private async Task StopBrokerAsync()
    {
        if (_broker == null) return;
        await _broker.StopAsync();
        _broker.Dispose();
    }

    private async Task SnapshotAsync(string table, string where = "1 = 1")
    {
        var rows = new List<Dictionary<string, object>>();
        _snapshots.Add((table, where, rows));
        // a table the service has not made yet holds nothing to put back: what the run writes goes
        if (!await TableExistsAsync(table)) return;
        await using var connection = await OpenDbAsync();
        await using var command = new MySqlCommand($"SELECT * FROM `{table}` WHERE {where}", connection);
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue));
        }
    }

    private async Task RestoreSnapshotsAsync()
    {
        foreach (var (table, where, rows) in _snapshots)
        {
            if (!await TableExistsAsync(table)) continue;
            await ExecuteAsync($"DELETE FROM `{table}` WHERE {where}");
            foreach (var row in rows)
            {
                var columns = row.Keys.ToList();
                await ExecuteAsync($"INSERT INTO `{table}` ({string.Join(", ", columns.Select(c => $"`{c}`"))}) " +
                                   $"VALUES ({string.Join(", ", columns.Select((_, i) => "@p" + i))})",
                    columns.Select((c, i) => ("@p" + i, row[c])).ToArray());
            }
        }
    }
}
