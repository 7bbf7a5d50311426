using System.Net.Http.Json;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;

namespace Service.Tests;

/// <summary>
/// A deposit taken by scan pay waits, as DepositPayInProgressDialog polls it, until the payment service has it paid.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task ScanPaidDeposit_WaitsUntilPaid_ThenCompletes()
    {
        var deposit = new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest", OperationAmount = 20m, PaymentPatternName = "Test scan",
            PaymentPatternType = (int)PaymentPatternType.ScanCode, BarCode = "134567890123456789", BusinessDate = new DateTime(2000, 1, 1)
        };
        DepositOrderResponseModel taken = null!;
        await PaidAsync(async () => taken = await new DepositService().DepositOrderPayAsync(deposit));
        Assert.Equal(PayStatus.Paying, taken.PayStatus);

        // the customer pays: the test's own call to the payment stand-in
        (await _service.Http.PostAsJsonAsync("http://127.0.0.1:5080/test/SetPayResult", new { tradeNo = deposit.TradeNo, executeStatus = 2 })).EnsureSuccessStatusCode();
        var done = await new DepositService().DepositOrderPaySearchAsync(deposit.TradeNo);
        Assert.Equal((PayStatus.Success, 20m), (done.PayStatus, done.RemainAmount));
    }
}
