/*
 * Tests the service's hosted background tasks end to end. Each test seeds rows through
 * ServiceFixture.ExecuteAsync and then prompts the service over its TCP host channel, its UDP
 * search port or the MQTT broker. It then polls with EventuallyAsync until a database column, a
 * printer job file or a published message shows the task's effect. Row ids are drawn at random
 * from 2^60 upward, and related ids are made by subtracting one or two, so a run's rows are
 * unlikely to meet seeded or earlier rows. Finally blocks delete them again. The private helpers
 * find the host's TCP port in PosGlobalConfig, frame messages as a 4-byte length followed by the
 * body, and read status columns as -1 when the row is gone.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using DALLALIN.RMS.Common;
using MySqlConnector;

namespace Service.Tests;

/// <summary>
/// Effects of the service's hosted background tasks, seen in the database and the stand-ins.
/// </summary>
[Collection(ServiceCollection.Name)]
public class BackgroundTaskTests
{
    /// <summary>
    /// One running service shared by every test in the xUnit collection, so tests must not rely on
    /// each other's order or leave state that changes another's result.
    /// </summary>
    private readonly ServiceFixture _service;

    public BackgroundTaskTests(ServiceFixture service) => _service = service;

    [Fact]
    public async Task LocalPrintTask_SendsWaitingRecordToNetPrinterAndMarksItPrinted()
    {
        // Range [2^60, long.MaxValue): even at the lowest draw, 2^60 - 1 and 2^60 - 2 for the
        // order record and the record stay positive and distinct from the printer id.
        var printerId = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        var orderRecordId = printerId - 1;
        var recordId = printerId - 2;
        // Six random digits, e.g. "JOB483920", serve as the printer's name and the ticket text, so
        // the job file written for this test can be picked out among others.
        var mark = "JOB" + Random.Shared.Next(100000, 999999);
        // A ticket with a Title and one line of LineType 0, both carrying the mark that the
        // job-file check below searches for.
        var content = "{\"Title\":\"" + mark + "\",\"Lines\":[{\"LineType\":0,\"Text\":\"" + mark + "\"}]}";
        // a networked printer (connect_type 1 = Net) at the printer stand-in
        await ServiceFixture.ExecuteAsync(
            "INSERT INTO `bi_printer` (`printer_id`, `printer_name`, `connect_type`, `terminal_id`, `printer_type`, `printer_brand`, " +
            "`paper_type`, `standby_printer_id`, `beep_count`, `is_open_cash_box`, `is_enable`, `net_printer_ip`, `net_msg_port`, " +
            "`net_test_port`, `bottom_blank_count`, `retry_count`, `status_code`) " +
            "VALUES (@id, @name, 1, 0, 0, 0, 0, 0, 0, 0, 1, '127.0.0.1', @port, 0, 0, 0, 0)",
            ("@id", printerId), ("@name", mark), ("@port", _service.PrinterPort));
        // The try starts only after the printer row exists, so the finally block always has a
        // printer to delete even when a later insert fails.
        try
        {
            // The order record is also inserted as waiting (print_status 1); both it and the
            // record must reach 3 for the test to pass.
            await ServiceFixture.ExecuteAsync(
                "INSERT INTO `pos_print_order_record` (`print_order_record_id`, `printer_id`, `print_content`, `print_status`, " +
                "`print_ticket_type`, `created_on`, `status_code`) VALUES (@id, @printer, @content, 1, 0, @now, 1)",
                ("@id", orderRecordId), ("@printer", printerId), ("@content", content), ("@now", DateTime.Now));
            // print_status 1 = WaitPrint
            await ServiceFixture.ExecuteAsync(
                "INSERT INTO `pos_print_record` (`print_record_id`, `print_order_record_id`, `print_status`, `use_printer_id`, " +
                "`created_on`, `status_code`) VALUES (@id, @order, 1, @printer, @now, 1)",
                ("@id", recordId), ("@order", orderRecordId), ("@printer", printerId), ("@now", DateTime.Now));

            // 3 = PrintSuccess, on the record and on its order record
            var printed = await _service.EventuallyAsync(async () =>
                await StatusAsync("pos_print_record", "print_record_id", recordId) == 3
                && await StatusAsync("pos_print_order_record", "print_order_record_id", orderRecordId) == 3, TimeSpan.FromSeconds(25));

            // The failure message rereads the status at that moment, and -1 there means the record
            // row no longer exists.
            Assert.True(printed, $"print status stayed {await StatusAsync("pos_print_record", "print_record_id", recordId)}");
            // The job file can appear after the status change, hence a second short wait;
            // Directory.Exists guards the first polls, before any job has created the folder.
            var job = await _service.EventuallyAsync(() => Task.FromResult(Directory.Exists(_service.PrinterFolder)
                && Directory.GetFiles(_service.PrinterFolder).Any(f => File.ReadAllText(f).Contains(mark))), TimeSpan.FromSeconds(5));
            Assert.True(job, "the printer stand-in received no job with the ticket text");
        }
        finally
        {
            // Rows are deleted in the reverse of the order they were inserted: record, order
            // record, then printer.
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_print_record` WHERE `print_record_id` = @id", ("@id", recordId));
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_print_order_record` WHERE `print_order_record_id` = @id", ("@id", orderRecordId));
            await ServiceFixture.ExecuteAsync("DELETE FROM `bi_printer` WHERE `printer_id` = @id", ("@id", printerId));
        }
    }

    [Fact]
    public async Task NoteUploadWorker_UploadsWaitingSaleoutToCloudAndMarksItUploaded()
    {
        // Single random id used for both the row id and the dish_id, so the row cannot collide
        // with seeded dishes.
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        // sync_status 0 = waiting for upload
        await ServiceFixture.ExecuteAsync(
            "INSERT INTO `pos_dish_sale_out` (`id`, `org_id`, `item_type`, `dish_id`, `dish_name`, `spec_id`, `spec_name`, `request_id`, " +
            "`request_name`, `request_type_id`, `request_type_name`, `business_date`, `sale_out_type`, `total_sale_num`, `cycle_mode`, " +
            "`cycle_sale_num`, `today_sale_num`, `timespan_config`, `created_on`, `created_by`, `modified_on`, `modified_by`, " +
            "`status_code`, `sync_status`) VALUES (@id, 0, 0, @id, 'note upload test', 0, '', 0, '', 0, '', @today, 0, 0, 0, 0, 0, '', " +
            "@now, 0, @now, 0, 0, 0)",
            ("@id", id), ("@today", DateTime.Today), ("@now", DateTime.Now));
        // From here on, the finally block removes the row whether the upload happens or not.
        try
        {
            // a POS terminal asks the host for an upload (RecoverTestCash = 23) over the host's TCP channel
            await SendToHostAsync(23);

            // 1 = uploaded, set only after the cloud stand-in accepted the upload
            var uploaded = await _service.EventuallyAsync(async () => await SyncStatusAsync(id) == 1, TimeSpan.FromSeconds(15));

            // SyncStatusAsync gives -1 when the row has vanished, which tells a deleted row apart
            // from one still waiting at 0.
            Assert.True(uploaded, $"sync_status stayed {await SyncStatusAsync(id)}");
        }
        finally
        {
            // Removes the row even after a timeout, so the next poll of the upload worker does not
            // find a leftover.
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_dish_sale_out` WHERE `id` = @id", ("@id", id));
        }
    }

    [Fact]
    public async Task CheckDbConnectionTask_RecordsTheHostsAddressesInGlobalConfig()
    {
        // the start-up pass saves the machine's addresses, which terminals use to reach the host
        string[] saved = null;
        // The assignment inside the condition keeps the last parsed list in saved; any missing
        // config, key or array yields null, so polling continues for up to 15 s.
        var recorded = await _service.EventuallyAsync(async () =>
            (saved = JsonNode.Parse(await ServiceFixture.ReadConfigAsync("PosGlobalConfig"))?["ServiceIPList"]?.AsArray()
                .Select(ip => (string)ip).ToArray()) != null, TimeSpan.FromSeconds(15));

        Assert.True(recorded, "PosGlobalConfig holds no ServiceIPList");
        // The service runs on the same machine, so its saved list must equal this process's own
        // GetEffectiveIps in content and order.
        Assert.Equal(NetWorkUtil.GetEffectiveIps(), saved);
    }

    [Fact]
    public async Task TcpServerHostTask_GreetsClientWithItsIdAndAnswersHeartbeat()
    {
        // Each connection is a new client of the host, so the host greets it afresh before
        // anything else is read.
        using var client = new TcpClient();
        await client.ConnectAsync("127.0.0.1", await HostPortAsync());
        var stream = client.GetStream();

        // First framed message: "ID:" and 36 characters of hex digits and hyphens, the length of a
        // hyphenated GUID string.
        Assert.Matches("^ID:[0-9a-f-]{36}$", await ReadHostMessageAsync(stream));
        // The heartbeat body ends with the end flag, as every message to the host does;
        // ReadHostMessageAsync strips it from the echo.
        var heartbeat = Encoding.UTF8.GetBytes("H:" + Consts.TcpMsgEndFlagsString);
        // Frame = BitConverter length bytes (this machine's byte order) + body, sent in one write
        // so the host never sees a length without its body.
        await stream.WriteAsync(BitConverter.GetBytes(heartbeat.Length).Concat(heartbeat).ToArray());
        // The host answers a heartbeat with the same "H:" body.
        Assert.Equal("H:", await ReadHostMessageAsync(stream));
    }

    [Fact]
    public async Task BroadcastHostTask_AnswersHostSearchWithItsWebApiAddress()
    {
        // Bound to loopback on port 0, so the OS picks a free port; that port goes into the search
        // so the host knows where to reply.
        using var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var myPort = ((IPEndPoint)client.Client.LocalEndPoint!).Port;
        // action 0 = search for the host; it listens on the first free port from 5670
        var search = Encoding.ASCII.GetBytes($"127.0.0.1|{myPort}|0");
        // Every port from 5670 to 5679 gets the search, covering a host that found the first ports
        // taken; a datagram to an unused port is simply lost.
        for (var port = 5670; port < 5680; port++) await client.SendAsync(search, new IPEndPoint(IPAddress.Loopback, port));

        // If no matching answer arrives within 10 s, ReceiveAsync is cancelled and throws, which
        // fails the test.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        string answer;
        // Answers from other hosts on the machine are skipped until one names this service's web
        // API port.
        do answer = Encoding.ASCII.GetString((await client.ReceiveAsync(timeout.Token)).Buffer);
        while (!answer.Contains($":{_service.Port}|"));

        // RMSX01 | database connection string | web api address | machine name
        var parts = answer.Split('|');
        // Only the first three fields are checked; the machine name in the fourth varies per
        // machine.
        Assert.Equal("RMSX01", parts[0]);
        Assert.Contains("Database=rms", parts[1], StringComparison.OrdinalIgnoreCase);
        Assert.EndsWith($":{_service.Port}", parts[2]);
    }

    [Fact]
    public async Task ConsumptionSyncWorker_UploadsWaitingConsumptionToCloudAndMarksItUploaded()
    {
        // The bill id and its sync row id differ by one, both in the random high range.
        var consumptionId = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        var syncId = consumptionId - 1;
        // The bill row goes in first and comes out last, so the sync row always points at an
        // existing bill.
        await ServiceFixture.ExecuteAsync("INSERT INTO `pos_consumption` (`id`) VALUES (@id)", ("@id", consumptionId));
        try
        {
            // upload_status 0 = waiting
            await ServiceFixture.ExecuteAsync(
                "INSERT INTO `pos_consumption_sync` (`id`, `consumption_id`, `data_version`, `upload_status`, `status_code`) VALUES (@id, @cid, 0, 0, 1)",
                ("@id", syncId), ("@cid", consumptionId));

            // 1 = uploaded, with the id the cloud stand-in gave the bill
            var uploaded = await _service.EventuallyAsync(async () => Convert.ToInt64(await ServiceFixture.ScalarAsync(
                "SELECT `cloud_consumption_id` FROM `pos_consumption_sync` WHERE `id` = @id AND `upload_status` = 1", ("@id", syncId)) ?? 0L) > 0,
                TimeSpan.FromSeconds(15));

            // ScalarAsync's null (no row yet at upload_status 1) becomes 0 through ?? 0L, so
            // polling goes on until the row is marked and carries a positive cloud id.
            Assert.True(uploaded, "the bill's sync row was not marked uploaded");
        }
        finally
        {
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_consumption_sync` WHERE `id` = @id", ("@id", syncId));
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId));
        }
    }

    [Fact]
    public async Task SaleOutResetTask_RefillsTimespanSaleoutWhenAMealPeriodBegins()
    {
        // The period row uses the random id for both id and business_timespan_id; the sold-out row
        // takes the id one below.
        var timespanId = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        var saleoutId = timespanId - 1;
        // sold out by period (sale_out_type 4 = LimitedForDay, cycle_mode 2 = Timespan, status 1 = enabled): 1 of 5 left
        await ServiceFixture.ExecuteAsync(
            "INSERT INTO `pos_dish_sale_out` (`id`, `dish_id`, `dish_name`, `sale_out_type`, `cycle_mode`, `cycle_sale_num`, `today_sale_num`, " +
            "`timespan_config`, `status_code`, `sync_status`) VALUES (@id, @id, 'saleout reset test', 4, 2, 5, 1, '', 1, 1)", ("@id", saleoutId));
        // Inside the try, the finally block removes both rows and clears the cache again.
        try
        {
            // a meal period of the whole day begins: the cached periods are cleared (ClearCache = 21)
            await ServiceFixture.ExecuteAsync(
                "INSERT INTO `bi_business_timespan` (`id`, `business_timespan_id`, `business_timespan_name`, `start_time`, `end_time`, `is_enabled`, `status_code`) " +
                "VALUES (@id, @id, 'Test period', '00:00:00', '23:59:59', 1, 1)", ("@id", timespanId));
            // The reset task only learns of the new period after its cached periods are cleared,
            // so this message must follow the insert.
            await SendToHostAsync(21);

            // Convert.ToDecimal(null) gives 0, so a missing row reads as not refilled; success
            // means today_sale_num went from 1 back to cycle_sale_num 5.
            var refilled = await _service.EventuallyAsync(async () => Convert.ToDecimal(await ServiceFixture.ScalarAsync(
                "SELECT `today_sale_num` FROM `pos_dish_sale_out` WHERE `id` = @id", ("@id", saleoutId))) == 5m, TimeSpan.FromSeconds(15));

            Assert.True(refilled, "the period's sold-out count was not reset to 5");
        }
        finally
        {
            await ServiceFixture.ExecuteAsync("DELETE FROM `bi_business_timespan` WHERE `id` = @id", ("@id", timespanId));
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_dish_sale_out` WHERE `id` = @id", ("@id", saleoutId));
            // Clearing the cache again after the deletes keeps the test period from staying in the
            // service's cached list.
            await SendToHostAsync(21);
        }
    }

    [Fact]
    public async Task MqttMessageTask_AnswersMiniProgramPingThroughTheBroker()
    {
        // "N" format gives 32 hex digits without hyphens; it is the MsgId that must come back in
        // the answer's payload.
        var requestId = Guid.NewGuid().ToString("N");
        // WctMiniappBusiness = 5 carrying Ping = 0; the answer goes to notify/rmsx_wct/{Host}
        var message = new JsonObject
        {
            ["At"] = 5, ["Msg"] = new JsonObject { ["BizType"] = 0, ["NeedReply"] = true }.ToJsonString(),
            ["MsgId"] = requestId, ["Host"] = "service-tests"
        }.ToJsonString();

        // the service subscribes once it has connected after start-up: ask until it answers
        var answered = await _service.EventuallyAsync(async () =>
        {
            // Published again on every poll, because a message sent before the service has
            // subscribed is not delivered to it.
            await _service.PublishToServiceAsync(ShopTopic, message);
            await Task.Delay(750);
            // The answer topic ends with the Host given in the request ("service-tests"); the
            // payload must contain this test's MsgId.
            return _service.Published.Any(p => p.Topic == "notify/rmsx_wct/service-tests" && p.Payload.Contains(requestId));
        }, TimeSpan.FromSeconds(40));

        Assert.True(answered, "the service published no answer to the ping");
    }

    [Fact]
    public async Task ThirdTakeoutSyncTask_DownloadsTakeoutOrdersWhenTheCloudAnnouncesThem()
    {
        // One second before the first publish, so a modified_on stored without fractions of a
        // second still counts as after the request.
        var asked = DateTime.Now.AddSeconds(-1);
        // WctOrderSyncToRms = 1 wakes the sync task, which records the takeout package's (data type 8) sync time
        var synced = await _service.EventuallyAsync(async () =>
        {
            await _service.PublishToServiceAsync(ShopTopic, "{\"At\":1}");
            await Task.Delay(750);
            // The type pattern fails on null or DBNull, so a missing sync_data_log row keeps
            // polling rather than throwing.
            return await ServiceFixture.ScalarAsync("SELECT `modified_on` FROM `sync_data_log` WHERE `data_type` = 8") is DateTime modified && modified >= asked;
        }, TimeSpan.FromSeconds(40));

        Assert.True(synced, "the takeout package was not synced");
    }

    /// <summary>
    /// Built from ShopCode's first 10 characters and then the whole code; a ShopCode shorter than
    /// 10 characters makes the range throw.
    /// </summary>
    private static string ShopTopic => $"notify/rmsx/{ServiceFixture.ShopCode[..10]}/{ServiceFixture.ShopCode}";

    /// <summary>The host's TCP port, saved in PosGlobalConfig once its start-up task has run.</summary>
    private async Task<int> HostPortAsync()
    {
        // Captured by the condition below, so after a success it holds the last value read.
        string hostPort = null;
        // Polls up to 30 s, because the port is only saved after the host's start-up task has run;
        // on timeout the assertion fails the calling test.
        Assert.True(await _service.EventuallyAsync(async () =>
            (hostPort = (string)JsonNode.Parse(await ServiceFixture.ReadConfigAsync("PosGlobalConfig"))?["ServerHostPort"]) != null,
            TimeSpan.FromSeconds(30)), "the host saved no ServerHostPort");
        // int.Parse throws on a value that is not a plain integer.
        return int.Parse(hostPort);
    }

    /// <summary>Sends a POS terminal's message of one business type over the host's TCP channel.</summary>
    private async Task SendToHostAsync(int bizType)
    {
        // E.g. bizType 21 gives MSG:{"Data":{"BizType":21}} followed by the end flag, UTF-8
        // encoded.
        var message = Encoding.UTF8.GetBytes("MSG:{\"Data\":{\"BizType\":" + bizType + "}}" + Consts.TcpMsgEndFlagsString);
        using var client = new TcpClient();
        await client.ConnectAsync("127.0.0.1", await HostPortAsync());
        var stream = client.GetStream();
        // The 4-byte prefix counts the whole body, end flag included.
        await stream.WriteAsync(BitConverter.GetBytes(message.Length).Concat(message).ToArray());
        await stream.FlushAsync();
        // Keeps the connection open for half a second before disposal, giving the host time to
        // read the message before the client closes.
        await Task.Delay(500);
    }

    /// <summary>Reads one length-prefixed message from the host, without its end flag.</summary>
    private static async Task<string> ReadHostMessageAsync(NetworkStream stream)
    {
        // One 5 s timeout covers both reads, so a host that sends a length and then stalls still
        // fails in time.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        var length = new byte[4];
        // ReadExactlyAsync waits for all 4 bytes, and throws EndOfStreamException if the host
        // closes the connection first.
        await stream.ReadExactlyAsync(length, timeout.Token);
        var body = new byte[BitConverter.ToInt32(length)];
        await stream.ReadExactlyAsync(body, timeout.Token);
        // Every occurrence of the end flag is removed, not only a trailing one.
        return Encoding.UTF8.GetString(body).Replace(Consts.TcpMsgEndFlagsString, "");
    }

    private static async Task<int> SyncStatusAsync(long id)
    {
        await using var connection = await ServiceFixture.OpenDbAsync();
        await using var command = new MySqlCommand("SELECT `sync_status` FROM `pos_dish_sale_out` WHERE `id` = @id", connection);
        command.Parameters.AddWithValue("@id", id);
        // ExecuteScalarAsync gives null when no row matches, which maps to -1.
        return Convert.ToInt32(await command.ExecuteScalarAsync() ?? -1);
    }

    private static async Task<int> StatusAsync(string table, string idColumn, long id)
    {
        await using var connection = await ServiceFixture.OpenDbAsync();
        // Table and column names are put into the SQL text, so callers pass only fixed names; the
        // id stays a parameter.
        await using var command = new MySqlCommand($"SELECT `print_status` FROM `{table}` WHERE `{idColumn}` = @id", connection);
        command.Parameters.AddWithValue("@id", id);
        return Convert.ToInt32(await command.ExecuteScalarAsync() ?? -1);
    }
}
