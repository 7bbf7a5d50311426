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
    private readonly ServiceFixture _service;

    public BackgroundTaskTests(ServiceFixture service) => _service = service;

    [Fact]
    public async Task LocalPrintTask_SendsWaitingRecordToNetPrinterAndMarksItPrinted()
    {
        var printerId = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        var orderRecordId = printerId - 1;
        var recordId = printerId - 2;
        var mark = "JOB" + Random.Shared.Next(100000, 999999);
        var content = "{\"Title\":\"" + mark + "\",\"Lines\":[{\"LineType\":0,\"Text\":\"" + mark + "\"}]}";
        // a networked printer (connect_type 1 = Net) at the printer stand-in
        await ServiceFixture.ExecuteAsync(
            "INSERT INTO `bi_printer` (`printer_id`, `printer_name`, `connect_type`, `terminal_id`, `printer_type`, `printer_brand`, " +
            "`paper_type`, `standby_printer_id`, `beep_count`, `is_open_cash_box`, `is_enable`, `net_printer_ip`, `net_msg_port`, " +
            "`net_test_port`, `bottom_blank_count`, `retry_count`, `status_code`) " +
            "VALUES (@id, @name, 1, 0, 0, 0, 0, 0, 0, 0, 1, '127.0.0.1', @port, 0, 0, 0, 0)",
            ("@id", printerId), ("@name", mark), ("@port", _service.PrinterPort));
        try
        {
            await ServiceFixture.ExecuteAsync(
                "INSERT INTO `pos_print_order_record` (`print_order_record_id`, `printer_id`, `print_content`, `print_status`, " +
                "`print_ticket_type`, `created_on`, `status_code`) VALUES (@id, @printer, @content, 1, 0, @now, 0)",
                ("@id", orderRecordId), ("@printer", printerId), ("@content", content), ("@now", DateTime.Now));
            // print_status 1 = WaitPrint
            await ServiceFixture.ExecuteAsync(
                "INSERT INTO `pos_print_record` (`print_record_id`, `print_order_record_id`, `print_status`, `use_printer_id`, " +
                "`created_on`, `status_code`) VALUES (@id, @order, 1, @printer, @now, 0)",
                ("@id", recordId), ("@order", orderRecordId), ("@printer", printerId), ("@now", DateTime.Now));

            // 3 = PrintSuccess, on the record and on its order record
            var printed = await _service.EventuallyAsync(async () =>
                await StatusAsync("pos_print_record", "print_record_id", recordId) == 3
                && await StatusAsync("pos_print_order_record", "print_order_record_id", orderRecordId) == 3, TimeSpan.FromSeconds(25));

            Assert.True(printed, $"print status stayed {await StatusAsync("pos_print_record", "print_record_id", recordId)}");
            var job = await _service.EventuallyAsync(() => Task.FromResult(Directory.Exists(_service.PrinterFolder)
                && Directory.GetFiles(_service.PrinterFolder).Any(f => File.ReadAllText(f).Contains(mark))), TimeSpan.FromSeconds(5));
            Assert.True(job, "the printer stand-in received no job with the ticket text");
        }
        finally
        {
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_print_record` WHERE `print_record_id` = @id", ("@id", recordId));
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_print_order_record` WHERE `print_order_record_id` = @id", ("@id", orderRecordId));
            await ServiceFixture.ExecuteAsync("DELETE FROM `bi_printer` WHERE `printer_id` = @id", ("@id", printerId));
        }
    }

    [Fact]
    public async Task NoteUploadWorker_UploadsWaitingSaleoutToCloudAndMarksItUploaded()
    {
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        // sync_status 0 = waiting for upload
        await ServiceFixture.ExecuteAsync(
            "INSERT INTO `pos_dish_sale_out` (`id`, `org_id`, `item_type`, `dish_id`, `dish_name`, `spec_id`, `spec_name`, `request_id`, " +
            "`request_name`, `request_type_id`, `request_type_name`, `business_date`, `sale_out_type`, `total_sale_num`, `cycle_mode`, " +
            "`cycle_sale_num`, `today_sale_num`, `timespan_config`, `created_on`, `created_by`, `modified_on`, `modified_by`, " +
            "`status_code`, `sync_status`) VALUES (@id, 0, 0, @id, 'note upload test', 0, '', 0, '', 0, '', @today, 0, 0, 0, 0, 0, '', " +
            "@now, 0, @now, 0, 0, 0)",
            ("@id", id), ("@today", DateTime.Today), ("@now", DateTime.Now));
        try
        {
            // a POS terminal asks the host for an upload (RecoverTestCash = 23) over the host's TCP channel
            // the host saves its TCP port once its start-up task has run
            string hostPort = null;
            Assert.True(await _service.EventuallyAsync(async () =>
                (hostPort = (string)JsonNode.Parse(await ServiceFixture.ReadConfigAsync("PosGlobalConfig"))?["ServerHostPort"]) != null,
                TimeSpan.FromSeconds(30)), "the host saved no ServerHostPort");
            var port = int.Parse(hostPort);
            var message = Encoding.UTF8.GetBytes("MSG:{\"Data\":{\"BizType\":23}}" + Consts.TcpMsgEndFlagsString);
            using (var client = new TcpClient())
            {
                await client.ConnectAsync("127.0.0.1", port);
                var stream = client.GetStream();
                await stream.WriteAsync(BitConverter.GetBytes(message.Length).Concat(message).ToArray());
                await stream.FlushAsync();
                await Task.Delay(500);
            }

            // 1 = uploaded, set only after the cloud stand-in accepted the upload
            var uploaded = await _service.EventuallyAsync(async () => await SyncStatusAsync(id) == 1, TimeSpan.FromSeconds(15));

            Assert.True(uploaded, $"sync_status stayed {await SyncStatusAsync(id)}");
        }
        finally
        {
            await ServiceFixture.ExecuteAsync("DELETE FROM `pos_dish_sale_out` WHERE `id` = @id", ("@id", id));
        }
    }

    private static async Task<int> SyncStatusAsync(long id)
    {
        await using var connection = await ServiceFixture.OpenDbAsync();
        await using var command = new MySqlCommand("SELECT `sync_status` FROM `pos_dish_sale_out` WHERE `id` = @id", connection);
        command.Parameters.AddWithValue("@id", id);
        return Convert.ToInt32(await command.ExecuteScalarAsync() ?? -1);
    }

    private static async Task<int> StatusAsync(string table, string idColumn, long id)
    {
        await using var connection = await ServiceFixture.OpenDbAsync();
        await using var command = new MySqlCommand($"SELECT `print_status` FROM `{table}` WHERE `{idColumn}` = @id", connection);
        command.Parameters.AddWithValue("@id", id);
        return Convert.ToInt32(await command.ExecuteScalarAsync() ?? -1);
    }
}
