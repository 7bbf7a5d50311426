/*
 * Scan-paid deposits and credit repayments stay in a paying state until the test marks their trade
 * paid, and then they complete. SetPaidAsync posts a trade number with executeStatus 2 to the
 * local payment endpoint. The pay-in-progress dialogs poll for the result and close with it. Each
 * test captures that result through ShowAsync's callback and waits on the Closed task. Two tests
 * first decline the dialog's cancel prompt, which must leave polling running. The repayment tests
 * reverse a successful repayment in their finally blocks, so customer 4001 is not left repaid.
 */
using System.Net.Http.Json;
using Bunit;
using Bunit.Rendering;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Credit;
using DALLALIN.RMS.POS.Pages.Deposit;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Deposits and repayments taken by scan pay wait, as the POS's pay-in-progress dialogs poll them, until the payment service has them paid.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>The customer pays: the test's own call to the payment stand-in.</summary>
    private async Task SetPaidAsync(string tradeNo) =>
        (await _service.Http.PostAsJsonAsync("http://127.0.0.1:5080/test/SetPayResult", new { tradeNo, executeStatus = 2 })).EnsureSuccessStatusCode();

    /// <summary>
    /// 某某公司 of the stand-in (stubs/CloudServer/data/creditCustomers.json) repays 1 by scan pay, as CreditRepaymentScanPayDialog
    /// hands it on, in the pay-in-progress dialog, whose result goes to <paramref name="paid"/> when it closes.
    /// </summary>
    private static async Task<(CreditRepaymentPayParamModel Repayment, BunitContext Context, IRenderedComponent<ContainerFragment> Root, Task Closed)> ShowScanRepaymentAsync(Action<CreditRepaymentResponseModel> paid)
    {
        // The trade number joins the numeric 挂账还款 business type, ShopCode and the current ticks.
        // Each call therefore gets a new number, which is the key SetPaidAsync and the searches
        // use.
        var repayment = new CreditRepaymentPayParamModel
        {
            CreditCustomerId = 4001, RepaymentType = RepaymentType.回收总额, RepaymentAmount = 1m, ActualAmount = 1m, OperationAmount = 1m, PaymentPatternName = "Test scan",
            PaymentPatternType = (int)PaymentPatternType.ScanCode, BarCode = "134567890123456789", TradeNo = $"{(int)BusinessType.挂账还款}{ShopCode}{DateTime.Now.Ticks}"
        };
        // The callback awaits the dialog's result and passes it to paid. The closed task returned
        // by ShowAsync lets the caller wait for that to happen.
        var (context, root, closed) = await ShowAsync(async alert => paid(await alert.ShowDialog<CreditRepaymentPayInProgressDialog, CreditRepaymentResponseModel>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object> { [nameof(CreditRepaymentPayInProgressDialog.ParamModel)] = repayment }
        })));
        return (repayment, context, root, closed);
    }

    [Fact]
    public async Task ScanPaidDeposit_WaitsUntilPaid_ThenCompletes()
    {
        // TradeNo is left unset here; it is later read from deposit after DepositOrderPayAsync has
        // run.
        var deposit = new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest", OperationAmount = 20m, PaymentPatternName = "Test scan",
            PaymentPatternType = (int)PaymentPatternType.ScanCode, BarCode = "134567890123456789", BusinessDate = new DateTime(2000, 1, 1)
        };
        DepositOrderResponseModel taken = null!;
        await PaidAsync(async () => taken = await new DepositService().DepositOrderPayAsync(deposit));
        // Before the customer pays, the first answer for a scan pay is Paying, not Success.
        Assert.Equal(PayStatus.Paying, taken.PayStatus);

        await SetPaidAsync(deposit.TradeNo);
        // Once the trade is marked paid, the search returns Success, and RemainAmount equals the
        // full 20.
        var done = await new DepositService().DepositOrderPaySearchAsync(deposit.TradeNo);
        Assert.Equal((PayStatus.Success, 20m), (done.PayStatus, done.RemainAmount));
    }

    /// <summary>The cashier presses 撤销支付 on a pay-in-progress dialog and answers 取消 to 您确定需要撤销？</summary>
    private static async Task DeclineTheCancelAsync(IRenderedComponent<ContainerFragment> root)
    {
        root.WaitForAssertion(() => Assert.Contains("撤销支付", root.Markup), TimeSpan.FromSeconds(30));
        // The click is not awaited inside InvokeAsync because its handler waits for the answer to
        // the confirmation that follows.
        await root.InvokeAsync(() => { _ = root.FindAll("button").Single(b => b.TextContent.Trim() == "撤销支付").ClickAsync(new()); });
        root.WaitForAssertion(() => Assert.Contains("您确定需要撤销", root.Markup), TimeSpan.FromSeconds(30));
        await root.InvokeAsync(() => root.FindAll("button").Single(b => b.TextContent.Trim() == "取消").ClickAsync(new()));
    }

    [Fact]
    public async Task ScanPaidDeposit_WhoseCancelIsDeclined_StillWaitsUntilPaid()
    {
        var deposit = new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest", OperationAmount = 20m, PaymentPatternName = "Test scan",
            PaymentPatternType = (int)PaymentPatternType.ScanCode, BarCode = "134567890123456789", BusinessDate = new DateTime(2000, 1, 1)
        };
        await UseCloudAsync();
        DepositOrderResponseModel paid = null;
        var (context, root, closed) = await ShowAsync(async alert => paid = await alert.ShowDialog<DepositPayInProgressDialog, DepositOrderResponseModel>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object> { [nameof(DepositPayInProgressDialog.ParamModel)] = deposit }
        }));
        await using var __ = context;

        // After 取消 the dialog must keep polling, so marking the trade paid afterwards still closes
        // it with Success.
        await DeclineTheCancelAsync(root);
        await SetPaidAsync(deposit.TradeNo);
        await closed.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal(PayStatus.Success, paid.PayStatus);
    }

    [Fact]
    public async Task ScanPaidRepayment_WhoseCancelIsDeclined_StillWaitsUntilPaid()
    {
        await UseCloudAsync();
        CreditRepaymentResponseModel paid = null;
        var (repayment, context, root, closed) = await ShowScanRepaymentAsync(result => paid = result);
        await using var __ = context;
        try
        {
            await DeclineTheCancelAsync(root);
            await SetPaidAsync(repayment.TradeNo);
            await closed.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.Equal(PayStatus.Success, paid.PayStatus);
        }
        finally
        {
            // Marking the trade paid again in finally lets the repayment be found by search and
            // reversed through its BusinessId, even when the assertions above failed.
            await SetPaidAsync(repayment.TradeNo);
            var done = await new CreditService().CreditRepaymentPaySearchAsync(repayment.TradeNo);
            await new CreditService().CreditRepaymentReserveAsync(new RepaymentReverseParamModel { CreditRepaymentOrderId = done.BusinessId });
        }
    }

    [Fact]
    public async Task ScanPaidRepayment_WaitsInItsDialogUntilPaid_ThenLowersTheDebt()
    {
        await UseCloudAsync();
        // 某某公司 repays 1 (ShowScanRepaymentAsync)
        var owed = (await new CreditApi().GetCreditCustomerDetailAsync(4001)).PendingRepaymentAmount;
        CreditRepaymentResponseModel paid = null;
        var (repayment, context, root, closed) = await ShowScanRepaymentAsync(result => paid = result);
        await using var __ = context;
        try
        {
            // Waiting for 撤销支付 ensures the dialog is already polling before the trade is marked
            // paid.
            root.WaitForAssertion(() => Assert.Contains("撤销支付", root.Markup), TimeSpan.FromSeconds(30));
            await SetPaidAsync(repayment.TradeNo);
            await closed.WaitAsync(TimeSpan.FromSeconds(30));
            // 挂账客户 详情's row of the repayment: what the customer owed after it
            var rows = (await new CreditApi().GetCreditTransactionListAsync(new CreditTransactionListParamModel { CustomerId = 4001, PageNum = 1, PageSize = 100 })).PagedList.Items;
            // Single fails if the repayment is missing from the first 100 transactions or appears
            // more than once.
            var row = rows.Single(t => t.TransactionNumber == paid.BusinessNumber);
            // Worked example: if the customer owed 50.00 before, both the dialog's result and the
            // transaction row must read 49.00 after the repayment of 1.
            Assert.Equal((PayStatus.Success, owed - 1m, owed - 1m), (paid.PayStatus, paid.CustomerPendingRepaymentAmount, row.CustomerPendingRepaymentAmount));

            // 挂账还款明细's 详情 of that row shows the repayment
            var (detailContext, detail, _) = await ShowAsync(alert => alert.ShowDialog<CreditRepaymentRecordDetailDialog, DialogResult>(new DialogCompOption
            {
                ComponentParamters = new Dictionary<string, object> { ["TransactionRecordId"] = row.Id, ["CustomerId"] = 4001L }
            }));
            await using var ___ = detailContext;
            // The detail dialog is opened by the row's id and the customer id, and it must show
            // the repayment's business number.
            detail.WaitForAssertion(() => Assert.Contains(paid.BusinessNumber, detail.Markup), TimeSpan.FromSeconds(30));
        }
        finally
        {
            // Only a repayment reported as Success is reversed; if the dialog never returned a
            // result, paid is still null and nothing is undone.
            if (paid?.PayStatus == PayStatus.Success)
            {
                await new CreditService().CreditRepaymentReserveAsync(new RepaymentReverseParamModel { CreditRepaymentOrderId = paid.BusinessId });
            }
        }
    }
}
