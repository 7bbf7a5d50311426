/*
 * Tests pay methods of the settle view against cloud data, and what a checked-out bill's upload
 * books in the cloud. Cloud-backed tests start with UseCloudAsync, build a bill with the shared
 * open-save-pay helpers, and check out through CheckOutAsync. UploadedAsync waits until the
 * background upload marks the bill's `pos_consumption_sync` row sent. Several tests then reset
 * `upload_status` to 0 and wait again, so the bill goes up twice and the cloud's totals must not
 * double. Rows the tests add to payment tables are removed in finally blocks and DataCache is
 * cleared, so other tests don't see them.
 */
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.BarcodePay;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdCoupon;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The settle view's pay methods joined to what they pay, with the cloud stand-in's base data and its books: the scan pay account
/// and the score rule of the login's download, a gift card's balance, a 美团 coupon's amounts, and what a checked-out bill's upload
/// books: its 挂账 on the customer's debt and its deposits' use.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// One table per test, so bills from different tests never meet on a table.
    /// </summary>
    private const long CreditBillTable = 990000000003401, GiftCardBillTable = 990000000003402, DepositBillTable = 990000000003403, ScanPayBillTable = 990000000003404, ReturnedCreditBillTable = 990000000003405;
    /// <summary>
    /// Ids for the pattern and account that the scan-pay test inserts; its cleanup deletes by these
    /// same ids.
    /// </summary>
    private const long ScanPatternId = 990000000003411, ScanAccountId = 990000000003412;

    /// <summary>The service's upload worker has sent the bill to the cloud.</summary>
    private async Task UploadedAsync(long consumptionId) =>
        Assert.True(await _service.EventuallyAsync(async () => Convert.ToInt32(await ScalarAsync(
            "SELECT IFNULL(MAX(`upload_status`), 0) FROM `pos_consumption_sync` WHERE `consumption_id` = @id", ("@id", consumptionId))) == 1, TimeSpan.FromSeconds(20)));

    /// <summary>
    /// Checks out with the fixture's staff; the operator name is fixed because no test reads it.
    /// </summary>
    private static Task CheckOutAsync(ConsumptionService bill) =>
        bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });

    [Fact]
    public async Task TheLoginDownload_SetsTheScanPayAccount_AndTheGoldLevelsScoreRule()
    {
        await UseCloudAsync();
        try
        {
            // Downloads only the tables the asserts read: payment accounts with their org
            // settings, and card levels. The cache is then cleared so lookups use the fresh rows.
            await new SyncDataService().SyncAllData(new SyncDataTypePackage(5, "支付方式", "bi_payment_account", "bi_payment_account_org_setting"));
            await new SyncDataService().SyncAllData(new SyncDataTypePackage(7, "会员与营销", "mem_card_level"));
            DataCache.Instance.ClearAll();

            // the settle view's 扫码支付 is 开通 with the shop's account (type 9); a WeChat barcode pays through it
            Assert.NotNull(BarcodePayService.GetForRestaurant(OnlinePaymentAccountType.SumParty, TerminalId, 0));
            // Both lookups must resolve an account for this TerminalId from the downloaded
            // settings.
            Assert.NotNull(BarcodePayService.GetForRestaurant(OnlinePaymentAccountType.WeChat, TerminalId, 0));
            // 积分 is offered to 张三 (金卡会员, 112): 100 积分 take 1.00 off
            Assert.Equal((true, 100m, 1m), DataCache.Instance.GetScoreUseRuleByLevelId(112) is { } rule ? (rule.IsEnable, rule.Score, rule.Amount) : default);
        }
        finally
        {
            // Empties all three tables outright, not just the rows the download added.
            await ExecuteAsync("DELETE FROM `bi_payment_account`");
            await ExecuteAsync("DELETE FROM `bi_payment_account_org_setting`");
            await ExecuteAsync("DELETE FROM `mem_card_level`");
            DataCache.Instance.ClearAll();
        }
    }

    [Fact]
    public async Task MeituanCoupon_ChecksWithItsFaceAmountAndSalePrice()
    {
        await UseCloudAsync();

        // TP0001 of the stand-in (stubs/CloudServer/data/thirdCoupons.json), as UseThirdCouponPayDialog reads it
        var coupon = await new ThirdCouponApi().CouponPrepare(new ThirdCouponPrepareRequestModel { ThirdPlatformType = ThirdPlatformType.Meituan, CouponCode = "TP0001" });

        // Both the face amount of 50 and the sale price of 39.9 must come through the prepare call
        // unchanged, since they differ.
        Assert.Equal((50m, 39.9m), (coupon.ThirdCouponTemplateVModel.FaceAmount, coupon.ThirdCouponTemplateVModel.SalePrice));
    }

    [Fact]
    public async Task GiftCardPay_TakesTheSoldCardsBalance_AndItsRevokeGivesItBack()
    {
        await UseCloudAsync();
        var bill = await OpenTableWithDishAsync(GiftCardBillTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // PC0003 of the stand-in (stubs/CloudServer/data/physicalCards.json), sold, as GiftCardPayDialog finds it
        async Task<decimal> BalanceAsync() => (await new MemberApi().GetMemberGiftCards("PC0003")).Single().ActualMoney;
        // The card is read once for the pay call. BalanceAsync reads it again each time, so every
        // check sees the current ActualMoney.
        var card = (await new MemberApi().GetMemberGiftCards("PC0003")).Single();
        var before = await BalanceAsync();

        // The whole 5 asked for must be usable against this bill's NeedPayAmount.
        Assert.Equal(5m, await new MemberApi().GetCanUseBalanceForConsume(card.CardId, 5m, bill.OrderLogic.NeedPayAmount));
        await bill.GiftCardPay(new GiftCardPayParamVModel { GiftCard = card, Amount = 5m, OperatorId = StaffId, OperatorName = "Service test" });
        // The balance drops when the pay is made, before any checkout.
        Assert.Equal(before - 5m, await BalanceAsync());
        // The gift card pay is the bill's only pay, so Single finds the one to revoke, and
        // revoking must restore the full balance.
        await bill.RevokeGiftCardPay(new RevokePayParamVModel { PayId = bill.OrderLogic.Pays.Single().Pay.Id, OperatorId = StaffId, OperatorName = "Service test" });
        Assert.Equal(before, await BalanceAsync());
    }

    [Fact]
    public async Task CreditPayOnACheckedOutBill_IsOwedByTheCustomerOnce_HoweverOftenTheBillIsUploaded()
    {
        await UseCloudAsync();
        // The ticks in the name make a new customer each run, so its debt starts at 0.
        var customerId = await new CreditApi().CreditCustomerSaveAsync(new CreditCustomerSaveModel { Name = $"Test creditor {DateTime.Now.Ticks}" });
        var bill = await OpenTableWithDishAsync(CreditBillTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // 挂账 6 (a first 挂账 revoked), the rest in cash
        var credit = new CreditPayParamVModel { Amount = 6m, CreditorId = customerId, CreditorName = "Test creditor", OperatorId = StaffId, OperatorName = "Service test" };
        await bill.CreditPay(credit);
        // The first 挂账 is revoked and then made again. Only the second may count toward the
        // customer's debt.
        await bill.RevokeCreditPay(new RevokePayParamVModel { PayId = bill.OrderLogic.Pays.Single().Pay.Id, OperatorId = StaffId, OperatorName = "Service test" });
        await bill.CreditPay(credit);
        // Cash covers whatever is still owed after the 6 on credit.
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await CheckOutAsync(bill);
        var consumptionId = bill.OrderLogic.Consumption.Id;
        await UploadedAsync(consumptionId);
        // the bill comes again
        await ExecuteAsync("UPDATE `pos_consumption_sync` SET `upload_status` = 0 WHERE `consumption_id` = @id", ("@id", consumptionId));
        // Setting `upload_status` back to 0 makes the upload worker send the same bill a second
        // time.
        await UploadedAsync(consumptionId);

        // The customer must owe 6 once. The revoked 挂账 and the second upload add nothing; a
        // doubled booking would read 12.
        Assert.Equal(6m, (await new CreditApi().GetCreditCustomerDetailAsync(customerId)).PendingRepaymentAmount);
        // The same 6 must appear on this bill's own row in the customer's unpaid list.
        Assert.Equal(6m, (await new CreditApi().GetCreditUnpaidListAsync(new CustomerUnpaidCreditListParamModel { CustomerId = customerId, PageNum = 1, PageSize = 10 }))
            .Items.Single(o => o.SerialNumber == bill.OrderLogic.Consumption.SerialNumber).PendingRepaymentAmount);
    }

    [Fact]
    public async Task CreditPayOfAReturnedBill_IsNoLongerOwed()
    {
        await UseCloudAsync();
        var customerId = await new CreditApi().CreditCustomerSaveAsync(new CreditCustomerSaveModel { Name = $"Test creditor {DateTime.Now.Ticks}" });
        var bill = await OpenTableWithDishAsync(ReturnedCreditBillTable);
        var consumptionId = bill.OrderLogic.Consumption.Id;
        await bill.StandartSaveOrder(SaveParam(), null);
        // The whole TotalObligationAmount goes on credit, so the debt equals the bill's amount.
        await bill.CreditPay(new CreditPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, CreditorId = customerId, CreditorName = "Test creditor", OperatorId = StaffId, OperatorName = "Service test" });
        await CheckOutAsync(bill);
        await UploadedAsync(consumptionId);
        // Read after the first upload, this is what the customer owes for the bill before it is
        // returned.
        var owed = (await new CreditApi().GetCreditCustomerDetailAsync(customerId)).PendingRepaymentAmount;

        await ConsumptionService.ReturnOrder(new ReturnOrderParamVModel { ConsumptionId = consumptionId, ReasonName = "Test return", OperatorId = StaffId, OperatorName = "Service test" });
        // The bill is uploaded again after the return so the cloud learns of it.
        await ExecuteAsync("UPDATE `pos_consumption_sync` SET `upload_status` = 0 WHERE `consumption_id` = @id", ("@id", consumptionId));
        await UploadedAsync(consumptionId);

        // The debt goes from 12.5 to 0 once the returned bill is uploaded.
        Assert.Equal((12.5m, 0m), (owed, (await new CreditApi().GetCreditCustomerDetailAsync(customerId)).PendingRepaymentAmount));
    }

    [Fact]
    public async Task DepositUsedOnACheckedOutBill_LeavesItsRemainder()
    {
        DepositOrderResponseModel deposit = null!;
        // A 20 deposit is paid in cash, so it is complete at once and no trade waits on the
        // payment service.
        await PaidAsync(async () => deposit = await new DepositService().DepositOrderPayAsync(new DepositOrderCreateModel
        {
            Type = DepositType.Book, CustomerName = "Test guest", CustomerPhone = "13800001234", OperationAmount = 20m,
            PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash", PaymentPatternType = (int)PaymentPatternType.Cash
        }));
        var bill = await OpenTableWithDishAsync(DepositBillTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // the deposit is added to the bill, 5.00 of it pays, the rest in cash
        await bill.CreateConsumptionDeposit(new CreateConsumptionDepositParamVModel
        {
            DepositOrderId = deposit.BusinessId, SerialNumber = deposit.BusinessNumber, TotalAmount = 20m, RemainAmount = 20m, DepositType = DepositType.Book, PaymentName = "Test cash"
        });
        // Takes 5 from the bill's one consumption deposit, leaving 15 of the 20.
        await bill.DepositPay(new DepositPayParamVModel { ConsumptionDepositId = bill.OrderLogic.ConsumptionDeposits.Single().Id, Amount = 5m, OperatorId = StaffId, OperatorName = "Service test" });
        // Cash covers the rest of the bill.
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await CheckOutAsync(bill);
        var consumptionId = bill.OrderLogic.Consumption.Id;
        await UploadedAsync(consumptionId);
        // Uploading a second time must not book another 5 against the deposit.
        await ExecuteAsync("UPDATE `pos_consumption_sync` SET `upload_status` = 0 WHERE `consumption_id` = @id", ("@id", consumptionId));
        await UploadedAsync(consumptionId);

        // 15 remaining and 部分使用 mean the 5 was counted once; a doubled use would leave 10.
        var used = await new DepositApi().QueryDeposit(deposit.BusinessId);
        Assert.Equal((15m, DepositOrderStatus.部分使用), (used.RemainAmount, used.Status));
    }

    [Fact]
    public async Task ScanPayInTheSettleView_ShowsItsAmountOnceThePaymentServiceHasItPaid()
    {
        await UseCloudAsync();
        // 扫码支付 offered, with the shop's payment account for its restaurant bills (type 9) and WeChat barcodes (type 1)
        await ExecuteAsync("INSERT INTO `bi_payment_pattern` (`id`, `payment_pattern_id`, `payment_pattern_type`, `payment_pattern_name`, `is_enable`, `pay_scene`, `pay_terminal`, `extra_config_json`, `status_code`) " +
                           "VALUES (@id, @id, 60, 'Test scan', 1, '100', '100', '{}', 1)", ("@id", ScanPatternId));
        // The account the settings below point at for both pay types.
        await ExecuteAsync("INSERT INTO `bi_payment_account` (`id`, `payment_account_id`, `account_name`, `jhf_merchant_code`, `status_code`) VALUES (@id, @id, 'Test account', 'M1', 1)", ("@id", ScanAccountId));
        // The setting ids are the account id plus 1 and plus 2. Cleanup deletes them by
        // `pos_restaurant_account_id`, not by their own ids.
        await ExecuteAsync("INSERT INTO `bi_payment_account_org_setting` (`setting_id`, `org_id`, `payment_pattern_type`, `pos_restaurant_account_id`, `setting_type`, `status_code`) " +
                           "VALUES (@id + 1, 0, 9, @id, 1, 1), (@id + 2, 0, 1, @id, 1, 1)", ("@id", ScanAccountId));
        // Cleared so the settle view reads the new pattern and account.
        DataCache.Instance.ClearAll();
        try
        {
            var bill = await OpenTableWithDishAsync(ScanPayBillTable);
            await bill.StandartSaveOrder(SaveParam(), null);
            var (context, root, _) = await ShowOrderPageAsync(bill, true);
            await using var __ = context;

            // a click returns when the dialog it opens closes
            root.WaitForAssertion(() => Assert.NotNull(Button(root, "Test scan")), TimeSpan.FromSeconds(30));
            // Each step waits for the next button or field to render before acting, because every
            // dialog opens asynchronously.
            _ = root.InvokeAsync(() => Button(root, "Test scan").ClickAsync(new MouseEventArgs()));
            root.WaitForAssertion(() => Assert.NotNull(Button(root, "输入顾客付款码")), TimeSpan.FromSeconds(30));
            _ = root.InvokeAsync(() => Button(root, "输入顾客付款码").ClickAsync(new MouseEventArgs()));
            root.WaitForAssertion(() => Assert.NotNull(root.Find("input[placeholder^=请输入付款码]")), TimeSpan.FromSeconds(30));
            // Input raises the field's input event with the payment code, as typing would.
            root.Find("input[placeholder^=请输入付款码]").Input("134567890123456789");
            // Last takes the final 确定收款 button in the markup when more than one is rendered.
            _ = root.InvokeAsync(() => root.FindAll("button").Last(b => b.TextContent.Trim().StartsWith("确定收款")).ClickAsync(new MouseEventArgs()));
            // the customer pays
            async Task<string> PayNoAsync() => Convert.ToString(await ScalarAsync("SELECT MAX(`pay_no`) FROM `pos_consumption_pay` WHERE `consumption_id` = @id AND `pay_status` = 2",
                ("@id", bill.OrderLogic.Consumption.Id)));
            // Polls up to 60 times at 500 ms apart, about 30 seconds, until a pay of this bill
            // with `pay_status` 2 has a `pay_no`.
            for (var i = 0; i < 60 && string.IsNullOrEmpty(await PayNoAsync()); i++) await Task.Delay(500);
            // That `pay_no` is the trade number the payment service is told is paid.
            await SetPaidAsync(await PayNoAsync());

            // The settle view's received amount must reach the full 12.5 once the paid result has
            // come back.
            root.WaitForAssertion(() => Assert.Equal(12.5m, decimal.Parse(root.Find(".received-header__amount").TextContent.Trim())), TimeSpan.FromSeconds(30));
        }
        finally
        {
            // Removes the inserted pattern, account and settings by the ids used above, then
            // clears the cache.
            await ExecuteAsync("DELETE FROM `bi_payment_pattern` WHERE `id` = @id", ("@id", ScanPatternId));
            await ExecuteAsync("DELETE FROM `bi_payment_account` WHERE `id` = @id", ("@id", ScanAccountId));
            await ExecuteAsync("DELETE FROM `bi_payment_account_org_setting` WHERE `pos_restaurant_account_id` = @id", ("@id", ScanAccountId));
            DataCache.Instance.ClearAll();
        }
    }
}
