/*
 * Takes one table bill through opening, ordering, returning a saved dish, changing table, paying
 * cash and checking out. It then runs the operation log query three times, once for each function
 * filter. Each query is limited to the current business date and the bill's serial number. The
 * sorted operation types must match exactly, so any extra or missing entry under a function fails.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.ViewModels;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The 操作日志 of a table bill's life: each operation written under its LogOperationType, and the page's query finding it under its function.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long LogTable = 990000000000189, LogTargetTable = 990000000000185;

    [Fact]
    public async Task TableBillOperations_AreLoggedByType_AndFoundUnderTheirFunctions()
    {
        var bill = await OpenTableWithDishAsync(LogTable);
        // The dish goes into the cart before the save, so the save writes an order entry.
        await bill.AddToShopCart(Dish(1));
        await bill.StandartSaveOrder(SaveParam(), null);
        // Returns one unit of the first item that is no longer in the shop cart; such an item
        // exists only after the save above.
        await bill.ReturnOrderItem(new ReturnOrderItemParamVModel { ItemIdNumMaps = { [bill.OrderLogic.OrderItems.First(t => !t.IsShopCart).Id] = 1 }, OperatorId = StaffId, OperatorName = "Service test" });
        // The target table is created here and added to _tables, like the test's other tables.
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TP185', 'TP185', 4, 9100, 1, 1)", ("@id", LogTargetTable), ("@floor", FloorId));
        _tables.Add(LogTargetTable);
        await bill.ChangeOrderTable(new ChangeOrderTableParamVModel { TableId = LogTargetTable, OperatorId = StaffId, OperatorName = "Service test" });
        // Pays 12.5 in cash before checkout, and checkout then writes its own entry.
        await bill.CashPay(new CashPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });

        // the 操作日志 page's query, by function, for this bill
        async Task<string[]> Logged(LogFunctionType function) =>
            (await new OperationLogBusiness().FindUnionOperation(DataCache.Instance.CurrentBusinessDate, DataCache.Instance.CurrentBusinessDate, function.ToString(), null, 0, 0, bill.OrderLogic.Consumption.SerialNumber, null, 1, 50))
            .Item1.Select(t => t.OperationType).OrderBy(t => t).ToArray();
        // The expected arrays are written in sorted order to match the sorted result.
        Assert.Equal(new[] { "ChangeTable", "OpenTable" }, await Logged(LogFunctionType.Table));
        Assert.Equal(new[] { "OrderDishes", "ReturnDishes" }, await Logged(LogFunctionType.OrderDish));
        Assert.Equal(new[] { "Pay", "Settle" }, await Logged(LogFunctionType.Settle));
    }
}
