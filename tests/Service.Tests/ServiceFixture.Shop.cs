using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using MySqlConnector;

namespace Service.Tests;

/// <summary>
/// The shop's base rows that the handheld and e-menu jobs work on (a staff member, a floor with tables,
/// cash, a booking) under ids no real row has, the sign-in those jobs need, and the removal of what
/// the jobs wrote.
/// </summary>
public sealed partial class ServiceFixture
{
    public const long StaffId = 990000000000101;
    public const string StaffSerial = "SVCTEST01";
    public const string StaffPassword = "pw-1001";
    public const long FloorId = 990000000000111;
    public const long CashPatternId = 990000000000141;
    public const long BookingId = 990000000000151;
    public const string DevicePrefix = "service-tests-";

    /// <summary>One table for each test that opens one, so the tests run in any order.</summary>
    public static class Tables
    {
        public const long List = 990000000000121, EMenu = 990000000000122, Checkout = 990000000000123, Member = 990000000000124, Deposit = 990000000000125;
        public const long Booked = 990000000000126, Upload = 990000000000127, Creator = 990000000000128, Search = 990000000000129;
        public const long GroupMain = 990000000003608, GroupSecond = 990000000003609, GroupAdded = 990000000003610;
        public static readonly long[] All = { List, EMenu, Checkout, Member, Deposit, Booked, Upload, Creator, Search, GroupMain, GroupSecond, GroupAdded };
    }

    // shifts left open before the run: closed while it runs, opened again afterwards
    private readonly List<long> _foreignOpenHandovers = new();
    private readonly ConcurrentBag<long> _consumptions = new();
    // bill serial counters before the run (id -> last serial), put back afterwards
    private readonly Dictionary<long, long> _serials = new();

    /// <summary>A bill a test made; its rows in every table that names the bill go at the end.</summary>
    public void Track(long consumptionId) => _consumptions.Add(consumptionId);

    public static string Json(object value) => JsonSerializer.Serialize(value);

    /// <summary>A bill checked out (99) on <paramref name="day"/> with 42.00 paid (pay status 3) in cash, queued for upload as the
    /// service's worker reads it, and uploaded by it; tracked, its id.</summary>
    public async Task<long> UploadedCashBillAsync(DateTime day)
    {
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        Track(id);
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `consumption_status`, `business_date`, `total_origin_amount`, `total_income_amount`, `people_num`, `status_code`) " +
                           "VALUES (@id, 99, @day, 42, 42, 2, 1)", ("@id", id), ("@day", day));
        await ExecuteAsync("INSERT INTO `pos_consumption_pay` (`id`, `consumption_id`, `payment_pattern_id`, `payment_name`, `paid_amount`, `pay_status`, `status_code`) " +
                           "VALUES (@id, @id, @cash, 'Test cash', 42, 3, 1)", ("@id", id), ("@cash", CashPatternId));
        await UploadForReportsAsync(id);
        return id;
    }

    /// <summary>
    /// Headers of the handheld signed in as the seeded staff member (DALLALIN.MPOS.Login), with the
    /// shift opened through DALLALIN.MPOS.OpenHandover unless <paramref name="openHandover"/> is false;
    /// <paramref name="device"/> names a handheld of its own (its own snack bill).
    /// </summary>
    public async Task<Dictionary<string, string>> SignInAsync(bool openHandover = true, string device = "mpos")
    {
        var headers = new Dictionary<string, string>
        {
            ["SessionID"] = DevicePrefix + device + "-session", ["DeviceId"] = DevicePrefix + device,
            ["Terminal-Type"] = "6", ["Operator-Id"] = StaffId.ToString()
        };
        var login = await CallAsync("DALLALIN.MPOS.Login", Json(new { UserName = StaffSerial, Password = StaffPassword }), headers: headers);
        Assert.True((int)login["status"] == 0, login.ToJsonString());
        if (openHandover)
        {
            var opened = await CallAsync("DALLALIN.MPOS.OpenHandover", "{}", headers: headers);
            Assert.True((int)opened["status"] == 0, opened.ToJsonString());
            headers["Handover-Id"] = ((long)opened["data"]!["HandoverId"]).ToString();
        }
        return headers;
    }

    /// <summary>Opens a seeded table through DALLALIN.MPOS.OpenTable and returns its bill id.</summary>
    public async Task<long> OpenTableAsync(long tableId, IDictionary<string, string> headers, string name = "DALLALIN.MPOS.OpenTable")
    {
        var opened = await CallAsync(name, Json(new { TableId = tableId, PeopleNum = 2 }), headers: headers);
        Assert.True((int)opened["status"] == 0, opened.ToJsonString());
        var consumptionId = (long)opened["data"]!["ConsumptionId"];
        Track(consumptionId);
        return consumptionId;
    }

    /// <summary>Cart content of <paramref name="count"/> portions of one dish at 12.50.</summary>
    public static string Cart(decimal count) =>
        Json(new[] { new { ItemId = 990000000000131, ItemName = "Test noodles", ItemNum = count, ItemOriginPrice = 12.5m, ItemPrice = 12.5m } });

    public static async Task<object> ScalarAsync(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = await OpenDbAsync();
        await using var command = new MySqlCommand(sql, connection);
        foreach (var (parameterName, value) in parameters) command.Parameters.AddWithValue(parameterName, value);
        return await command.ExecuteScalarAsync();
    }

    /// <summary>Closes the shifts the seeded staff member opened (none other is open during the run).</summary>
    public static Task CloseTestHandoversAsync() =>
        ExecuteAsync("UPDATE `pos_handover` SET `is_close` = 1 WHERE `is_close` = 0 AND `open_handover_operator_id` = @staff", ("@staff", StaffId));

    private async Task SeedShopAsync()
    {
        await ExecuteAsync("INSERT INTO `bi_staff` (`staff_id`, `staff_serial`, `staff_name`, `login_password`, `is_enable`, `is_system`, `status_code`) " +
                           "VALUES (@id, @serial, 'Service test', MD5(@password), 1, 1, 1)", ("@id", StaffId), ("@serial", StaffSerial), ("@password", StaffPassword));
        await ExecuteAsync("INSERT INTO `bi_floor` (`floor_id`, `floor_name`, `status_code`) VALUES (@id, 'Test floor', 1)", ("@id", FloorId));
        for (var i = 0; i < Tables.All.Length; i++)
        {
            await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                               "VALUES (@id, @floor, @serial, @name, 4, @sort, 1, 1)",
                ("@id", Tables.All[i]), ("@floor", FloorId), ("@serial", "TT" + i), ("@name", "Test table " + i), ("@sort", 9000 + i));
        }
        // offered on the POS's settle view, recharge, repayment and deposits: scenes 100-130, settle terminal (100)
        await ExecuteAsync("INSERT INTO `bi_payment_pattern` (`id`, `payment_pattern_id`, `payment_pattern_type`, `payment_pattern_name`, `is_enable`, `pay_scene`, `pay_terminal`, `extra_config_json`, `status_code`) " +
                           "VALUES (@id, @id, 10, 'Test cash', 1, '100,110,120,130', '100', '{}', 1)", ("@id", CashPatternId));
        await ExecuteAsync("INSERT INTO `pos_booking_order` (`id`, `serial_number`, `status`, `booking_time`, `expected_arrive_time`, `diner_count`, `customer_name`, `status_code`) " +
                           "VALUES (@id, 'TB1', 1, @time, @time, 4, 'Test guest', 1)", ("@id", BookingId), ("@time", DateTime.Now.AddHours(2)));

        await using var connection = await OpenDbAsync();
        await using (var command = new MySqlCommand("SELECT `id`, `last_serial` FROM `pos_order_serial_number`", connection))
        await using (var reader = await command.ExecuteReaderAsync())
        {
            while (await reader.ReadAsync()) _serials[reader.GetInt64(0)] = reader.GetInt64(1);
        }
        await using (var command = new MySqlCommand("SELECT `id` FROM `pos_handover` WHERE `is_close` = 0 AND `status_code` = 1", connection))
        await using (var reader = await command.ExecuteReaderAsync())
        {
            while (await reader.ReadAsync()) _foreignOpenHandovers.Add(reader.GetInt64(0));
        }
        foreach (var id in _foreignOpenHandovers) await ExecuteAsync("UPDATE `pos_handover` SET `is_close` = 1 WHERE `id` = @id", ("@id", id));
    }

    private async Task CleanShopAsync()
    {
        // the service never made its schema: nothing was seeded
        if (!await TableExistsAsync("bi_staff")) return;

        foreach (var consumptionId in _consumptions.Distinct())
        {
            foreach (var table in await TablesWithColumnAsync("consumption_id"))
            {
                await ExecuteAsync($"DELETE FROM `{table}` WHERE `consumption_id` = @id", ("@id", consumptionId));
            }
            await ExecuteAsync("DELETE FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId));
        }
        await ExecuteAsync("DELETE FROM `pos_handover` WHERE `open_handover_operator_id` = @staff", ("@staff", StaffId));
        foreach (var id in _foreignOpenHandovers) await ExecuteAsync("UPDATE `pos_handover` SET `is_close` = 0 WHERE `id` = @id", ("@id", id));
        await ExecuteAsync("DELETE FROM `pos_api_session` WHERE `staff_id` = @staff", ("@staff", StaffId));
        // tickets printed for the test's bills (kitchen tickets of a submitted order ...)
        foreach (var table in new[] { "pos_print_record", "pos_print_order_dish_record" })
            await ExecuteAsync($"DELETE FROM `{table}` WHERE `print_order_record_id` IN (SELECT `print_order_record_id` FROM `pos_print_order_record` WHERE `created_by` = @staff)", ("@staff", StaffId));
        await ExecuteAsync("DELETE FROM `pos_print_order_record` WHERE `created_by` = @staff", ("@staff", StaffId));
        await ExecuteAsync("DELETE FROM `bi_terminal` WHERE `unique_code` LIKE @device", ("@device", DevicePrefix + "%"));
        await ExecuteAsync("DELETE FROM `pos_system_business_state` WHERE `state_key` LIKE @device", ("@device", "%:" + DevicePrefix + "%"));
        await ExecuteAsync("DELETE FROM `pos_booking_order` WHERE `id` = @id", ("@id", BookingId));
        await ExecuteAsync("DELETE FROM `bi_payment_pattern` WHERE `id` = @id", ("@id", CashPatternId));
        foreach (var id in Tables.All) await ExecuteAsync("DELETE FROM `bi_dining_table` WHERE `dining_table_id` = @id", ("@id", id));
        await ExecuteAsync("DELETE FROM `bi_floor` WHERE `floor_id` = @id", ("@id", FloorId));
        await ExecuteAsync("DELETE FROM `bi_staff` WHERE `staff_id` = @id", ("@id", StaffId));
        foreach (var id in await IdsAsync("SELECT `id` FROM `pos_order_serial_number`"))
        {
            if (_serials.TryGetValue(id, out var last))
                await ExecuteAsync("UPDATE `pos_order_serial_number` SET `last_serial` = @last WHERE `id` = @id", ("@id", id), ("@last", last));
            else
                await ExecuteAsync("DELETE FROM `pos_order_serial_number` WHERE `id` = @id", ("@id", id));
        }
    }

    private static async Task<List<long>> IdsAsync(string sql)
    {
        var ids = new List<long>();
        await using var connection = await OpenDbAsync();
        await using var command = new MySqlCommand(sql, connection);
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync()) ids.Add(reader.GetInt64(0));
        return ids;
    }

    private static async Task<List<string>> TablesWithColumnAsync(string column)
    {
        var tables = new List<string>();
        await using var connection = await OpenDbAsync();
        await using var command = new MySqlCommand(
            "SELECT `TABLE_NAME` FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND COLUMN_NAME = @column", connection);
        command.Parameters.AddWithValue("@column", column);
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync()) tables.Add(reader.GetString(0));
        return tables;
    }
}
