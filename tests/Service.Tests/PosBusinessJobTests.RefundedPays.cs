/*
 * Builds real bills through the shared helpers, then checks what a return, a cancel or a used
 * deposit leaves behind. The checks cover the pay lines the order centre renders, the `bill_date`
 * read straight from `pos_consumption`, and the change in handover and day-settlement totals.
 * Totals are compared as an after-minus-before difference, so what earlier tests left in the same
 * shift or day cancels out. Each test works on its own table id from the constants below.
 */
using Bunit;
using System.Globalization;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Refunded pays as the first commit reads them (a pay's PaidAmount is what is left after its refunds), the time of a 退单,
/// and a deposit used on a bill counted once by 日结.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// Each test opens a different table, so tests never share a bill or a table's state.
    /// </summary>
    private const long RefundedPayTable = 990000000000801, ReturnTimeTable = 990000000000802, DepositUsedTable = 990000000000803,
        KeptReturnedTable = 990000000000804, KeptPartReturnTable = 990000000000805, CancelTimeTable = 990000000000806;

    [Fact]
    public async Task ReturnedCashBill_PayDetailShowsThePayOnceAndItsRefund()
    {
        var bill = await CheckedOutTableBillAsync(RefundedPayTable);
        await ReturnOrderAsync(bill.OrderLogic.Consumption.Id);

        var (context, root) = await ShowOrderCentreAsync(bill.OrderLogic.Consumption.SerialNumber);
        await using var _ = context;

        // The cash pay must appear once at 12.5 and its refund as a separate −12.5 line. The ￥
        // sign is stripped and invariant culture is used so the dot always reads as the decimal
        // point. WaitForAssertion retries until the render matches or 30 seconds pass.
        root.WaitForAssertion(() => Assert.Equal(new[] { 12.5m, -12.5m }, root.FindAll(".pay-info__pay-detail-amount")
            .Select(t => decimal.Parse(t.TextContent.Trim().Replace("￥", ""), CultureInfo.InvariantCulture))), TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task ReturnedBill_BillTimeIsTheTimeOfTheReturn()
    {
        var bill = await CheckedOutTableBillAsync(ReturnTimeTable);
        var consumptionId = bill.OrderLogic.Consumption.Id;
        // checked out an hour ago
        await ExecuteAsync("UPDATE `pos_consumption` SET `bill_date` = DATE_SUB(`bill_date`, INTERVAL 1 HOUR) WHERE `id` = @id", ("@id", consumptionId));
        // The mark is taken one second early to allow for stored times without sub-second
        // precision. `bill_date` was pushed an hour back, so only a date rewritten by the return
        // can be at or after this mark.
        var returnedAt = DateTime.Now.AddSeconds(-1);

        await ReturnOrderAsync(consumptionId);

        Assert.True(Convert.ToDateTime(await ScalarAsync("SELECT `bill_date` FROM `pos_consumption` WHERE `id` = @id", ("@id", consumptionId))) >= returnedAt);
    }

    [Fact]
    public async Task CancelledBill_BillTimeIsTheTimeOfTheCancel()
    {
        var bill = await OpenTableWithDishAsync(CancelTimeTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // ordered an hour ago
        bill.OrderLogic.Consumption.BillDate = DateTime.Now.AddHours(-1);
        var cancelledAt = DateTime.Now.AddSeconds(-1);

        // The bill is saved but unpaid, so this is a cancel rather than a return.
        await bill.CancelOrder(new CancelOrderParamVModel { ReasonName = "Test cancel", OperatorId = StaffId, OperatorName = "Service test" });

        Assert.True(Convert.ToDateTime(await ScalarAsync("SELECT `bill_date` FROM `pos_consumption` WHERE `id` = @id", ("@id", bill.OrderLogic.Consumption.Id))) >= cancelledAt);
    }

    [Fact]
    public async Task DepositUsedOnABill_CountsOnceInTheDaySettlement()
    {
        var before = await DaySettlementAsync();
        // The 60 taken as a deposit also pays the bill, so TotalPay must rise by 60 only, not by
        // 60 plus the bill's amount.
        await DepositPaidBillAsync(DepositUsedTable, 0);

        var after = await DaySettlementAsync();

        // the 60 taken as the deposit, and nothing more for the bill it paid
        Assert.Equal(60m, after.PayData.TotalPay.TotalAmount - before.PayData.TotalPay.TotalAmount);
    }

    [Fact]
    public async Task DayWithAReturnedAndAPartlyReturnedBill_HandoverAndDaySettlementCountWhatWasKept()
    {
        // Signing in opens the shift, so GetCurrentHandoverAsync returns the handover both bills
        // fall into. Shift and day totals are both read before any bill is made.
        await _service.SignInAsync(); // the shift is open
        var handover = await HandoverService.GetCurrentHandoverAsync();
        var shiftBefore = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);
        var dayBefore = await DaySettlementAsync();

        var returned = await CheckedOutTableBillAsync(KeptReturnedTable);
        await ReturnOrderAsync(returned.OrderLogic.Consumption.Id);
        // two bowls paid 25 in cash, one of them returned and its 12.5 refunded
        var partly = await OpenTableWithDishAsync(KeptPartReturnTable, Dish(2));
        await partly.StandartSaveOrder(SaveParam(), null);
        await partly.CashPay(new CashPayParamVModel { Amount = 25m, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await partly.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // The one order line maps to a quantity of 1 and the one cash pay to a refund of 12.5,
        // leaving 12.5 kept on this bill.
        await ConsumptionService.OrderItemPartReturn(new OrderItemPartReturnParamVModel
        {
            ConsumptionId = partly.OrderLogic.Consumption.Id, ItemIdNumMaps = new() { [partly.OrderLogic.OrderItems.Single().Id] = 1m },
            RefundAmount = 12.5m, RefundPayMaps = new() { [partly.OrderLogic.Pays.Single().Pay.Id] = 12.5m },
            ReasonName = "Test return", OperatorId = StaffId, OperatorName = "Service test"
        });

        // The fully returned bill adds 0 and the part-returned bill adds 12.5. So cash, operator
        // total, day TotalPay and IncomeAmount must each rise by exactly 12.5. If refunds were
        // ignored, the rise would be 37.5.
        var shiftAfter = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);
        var dayAfter = await DaySettlementAsync();

        // taken, and the income of the settled bills (营业收入)
        Assert.Equal((12.5m, 12.5m, 12.5m, 12.5m), (shiftAfter.TotalCashFee - shiftBefore.TotalCashFee, shiftAfter.TotalOperatorFee - shiftBefore.TotalOperatorFee,
            dayAfter.PayData.TotalPay.TotalAmount - dayBefore.PayData.TotalPay.TotalAmount, dayAfter.BusinessData.Summary.IncomeAmount - dayBefore.BusinessData.Summary.IncomeAmount));
    }
}
