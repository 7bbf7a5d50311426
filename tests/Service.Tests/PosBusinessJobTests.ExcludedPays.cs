using Bunit;
using System.Globalization;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Handover;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// A bill paid with money taken elsewhere (订金 here) counts as 营业收款 only where the shop says so: a deposit taken in the
/// shift and used on a bill counts once in 交班, and the detail's switch counts it in.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long ShiftDepositTable = 990000000001101, SwitchedDepositTable = 990000000001102;

    /// <summary>收订金 60 in cash in the shift, then a bill of 12.5 paid with it in the settle view and checked out.</summary>
    private async Task DepositPaidBillAsync(long tableId, long handoverId)
    {
        var (bill, _) = await DepositPayingBillAsync(tableId, handoverId);
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
    }

    /// <summary>收订金 60 in cash in the shift, then a bill of 12.5 paid with it in the settle view, still open.</summary>
    private async Task<(ConsumptionService Bill, DepositOrderResponseModel Deposit)> DepositPayingBillAsync(long tableId, long handoverId)
    {
        DepositOrderResponseModel deposit = null;
        await PaidAsync(async () => deposit = await new DepositService().DepositOrderPayAsync(new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest", OperationAmount = 60m, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash",
            PaymentPatternType = (int)PaymentPatternType.Cash, HandoverId = handoverId
        }));
        var bill = await OpenTableWithDishAsync(tableId);
        await bill.StandartSaveOrder(SaveParam(), null);
        await bill.CreateConsumptionDeposit(new CreateConsumptionDepositParamVModel
        {
            DepositOrderId = deposit.BusinessId, SerialNumber = deposit.BusinessNumber, DepositType = DepositType.Book, PaymentName = "Test cash",
            TotalAmount = 60m, RemainAmount = 60m, CustomerName = "Test guest", OperatorId = StaffId, OperatorName = "Service test"
        });
        await bill.DepositPay(new DepositPayParamVModel
        {
            ConsumptionDepositId = bill.OrderLogic.ConsumptionDeposits.Single().Id, DepositOrderId = deposit.BusinessId, DepositSerial = deposit.BusinessNumber,
            Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test"
        });
        return (bill, deposit);
    }

    [Fact]
    public async Task DepositTakenInTheShiftAndUsedOnABill_CountsOnceInTheHandover()
    {
        await _service.SignInAsync(); // the shift is open
        var handover = await HandoverService.GetCurrentHandoverAsync();
        var before = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);

        await DepositPaidBillAsync(ShiftDepositTable, handover.Id);
        var after = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);

        // 交班总额, 收银员收款 and the detail's 本班次收款总额: the 60 taken, not the 12.5 of it the bill used again
        Assert.Equal((60m, 60m, 60m), (after.TotalHandoverFee - before.TotalHandoverFee, after.TotalOperatorFee - before.TotalOperatorFee,
            Detail(after, p => p.TotalPay.BusinessFee) - Detail(before, p => p.TotalPay.BusinessFee)));
    }

    [Fact]
    public async Task HandoverDetailSwitch_CountsTheDepositPaysIn()
    {
        await _service.SignInAsync(); // the shift is open
        var handover = await HandoverService.GetCurrentHandoverAsync();
        await DepositPaidBillAsync(SwitchedDepositTable, handover.Id);
        var config = DataCache.Instance.OnlineConfig;
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<HandoverDetailDialog, DialogResult>(new DialogCompOption
        {
            Title = "交班详情", ComponentParamters = new Dictionary<string, object> { ["HandoverId"] = handover.Id }
        }));
        await using var __ = context;
        try
        {
            static decimal Money(AngleSharp.Dom.IElement element) => decimal.Parse(element.TextContent.Trim(), CultureInfo.InvariantCulture);
            AngleSharp.Dom.IElement Row() => root.FindAll(".warning-info__row").Single(t => t.TextContent.Contains("订金消费"));
            root.WaitForAssertion(() => Assert.Contains("未计入", Row().TextContent), TimeSpan.FromSeconds(30));
            // the open shift is handed over now: its 交班时间
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), root.FindAll(".basic-info__item").Single(t => t.QuerySelector(".basic-info__label")!.TextContent == "交班时间").QuerySelector(".basic-info__value")!.TextContent.Trim());
            var total = Money(root.Find(".summary__amount"));
            var deposits = Money(Row().QuerySelector(".b-cn-money")!);

            await root.InvokeAsync(() => Row().QuerySelector("button")!.ClickAsync(new MouseEventArgs()));

            // 本班次收款总额 now has the bills' 订金 pays in it
            root.WaitForAssertion(() => Assert.Contains("已计入", Row().TextContent), TimeSpan.FromSeconds(30));
            Assert.Equal(total + deposits, Money(root.Find(".summary__amount")));
        }
        finally
        {
            config.IsHandoverDepositPayInCludeBusinessPay = 0;
        }
    }
}
