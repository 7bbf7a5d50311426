/*
 * Checks that moving a saved table bill to another table is written to the order's operation log,
 * naming both tables. The test saves a bill on MoveFromTable and inserts the target table straight
 * into bi_dining_table. It then calls ChangeOrderTable and renders OrderOperationLogDialog for the
 * consumption, waiting for the log line.
 */
using Bunit;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Order;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 换台 is logged from table to table, as the order's 操作日志 shows it.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// Two fixed table ids: the table the bill is opened on, and the table this test inserts
    /// itself.
    /// </summary>
    private const long MoveFromTable = 990000000000604, MoveToTable = 990000000000605;

    [Fact]
    public async Task ChangingTheTable_IsLoggedFromTableToTable()
    {
        var bill = await OpenTableWithDishAsync(MoveFromTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // The target table is inserted with the name TP605, on the fixture's floor, with
        // table_status 1 and status_code 1, so it can take the bill.
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TP605', 'TP605', 4, 9100, 1, 1)", ("@id", MoveToTable), ("@floor", FloorId));
        // Adding the id to _tables lets the fixture know about the row this test inserted.
        _tables.Add(MoveToTable);

        await bill.ChangeOrderTable(new ChangeOrderTableParamVModel { TableId = MoveToTable, OperatorId = StaffId, OperatorName = "Service test" });
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<OrderOperationLogDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
        {
            ComponentParamters = new() { [nameof(OrderOperationLogDialog.ConsumptionId)] = bill.OrderLogic.Consumption.Id }
        }));
        await using var __ = context;

        // The trimmed text must match exactly: the source table's name, then 换台到, then TP605. The
        // wait allows up to 30 seconds for the dialog to load its logs.
        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".operation-logs__text"), t => t.TextContent.Trim() == "TP604换台到TP605"), TimeSpan.FromSeconds(30));
    }
}
