/*
 * A bill paid 12.5 in cash and checked out records 12.5 as `total_income_amount`, and a whole-bill
 * return sets that back to 0.
 */
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>The order centre's 退单 of a settled bill: the bill keeps no income (订单收入) once its pays are refunded.</summary>
public partial class PosBusinessJobTests
{
    private const long ReturnedBillTable = 990000000000319;

    [Fact]
    public async Task ReturnedBill_KeepsNoIncome()
    {
        var bill = await OpenTableWithDishAsync(ReturnedBillTable);
        var consumptionId = bill.OrderLogic.Consumption.Id;
        await bill.StandartSaveOrder(SaveParam(), null);
        await bill.CashPay(new CashPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // Reads the column fresh on each call, so the two readings bracket the return: one after
        // checkout, one after the return.
        async Task<decimal> IncomeAsync() => Convert.ToDecimal(await ScalarAsync("SELECT `total_income_amount` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId)));
        var settled = await IncomeAsync();

        await ConsumptionService.ReturnOrder(new ReturnOrderParamVModel { ConsumptionId = consumptionId, ReasonName = "Test return", OperatorId = StaffId, OperatorName = "Service test" });

        // Checking both readings in one tuple shows the income was there before it went to 0,
        // rather than never being written.
        Assert.Equal((12.5m, 0m), (settled, await IncomeAsync()));
    }
}
