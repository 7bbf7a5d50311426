/*
 * Checks the other tabs of the shift detail (交班详情) and the day-settlement detail (日结详情): dishes
 * sold, given and returned, member top-ups and balance spent, credit (挂账), group-buying coupons,
 * and takeout income. ShiftDayAsync picks the current business day out of the current handover's
 * result, and DaySettlementAsync reads the whole day. Each test snapshots both, runs one bill
 * through, and asserts only on the difference, filtered by the test dish, the test's own creditor,
 * or the payment type. Rows written directly to the database are removed in finally.
 */
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels.Handover;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 交班详情 and 日结详情's other tabs: 菜品统计 (sold, returned and given dishes), 会员, 挂账, 团购 and 外卖.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// Table ids used only by the dish, payments and takeout tests below.
    /// </summary>
    private const long HandoverDishTable = 990000000003501, HandoverPaysTable = 990000000003502, HandoverTakeoutTable = 990000000003503;

    /// <summary>The shift's detail of the current business day (the dialog shows one day at a time).</summary>
    private static async Task<BusinessDateDataViewModel> ShiftDayAsync() =>
        (await new HandoverService().GetResultViewByHandoverAsync(await HandoverService.GetCurrentHandoverAsync(), true, true))
        .BusinessDayPayDatas.SingleOrDefault(t => t.DataDate == DataCache.Instance.CurrentBusinessDate.Date) ?? new BusinessDateDataViewModel();

    /// <summary>An ordered dish carries its department's name, by which the 出品部门 tabs group it (they read 未分类 without it).</summary>
    [Fact]
    public Task OrderedDish_CarriesItsDepartmentsName() => WithDishesAsync(async () =>
    {
        // A department of the test's own, with the same value for id and department_id.
        const long department = 990000000003510;
        await ExecuteAsync("INSERT INTO `bi_department` (`id`, `department_id`, `department_name`, `status_code`) VALUES (@id, @id, 'Test kitchen', 1)", ("@id", department));
        await ExecuteAsync("UPDATE `bi_dish` SET `department_id` = @id WHERE `dish_id` = @dish", ("@id", department), ("@dish", Noodles.Dish.DishId));
        // The cache is cleared, so Dish rebuilds the noodles with the department assigned above.
        DataCache.Instance.ClearAll();
        try
        {
            // The first cart item from Dish(1) must carry the department's name, not be left
            // without one.
            Assert.Equal("Test kitchen", Dish(1)[0].DepartmentName);
        }
        finally
        {
            // Only the department row is removed here.
            await ExecuteAsync("DELETE FROM `bi_department` WHERE `department_id` = @id", ("@id", department));
        }
    });

    [Fact]
    public async Task DishesSoldGivenAndReturned_AreListedInTheHandoverAndDaySettlementDishTabs()
    {
        // Signing in opens the shift, so ShiftDayAsync reads a real handover.
        await _service.SignInAsync(); // the shift is open
        var shiftBefore = (await ShiftDayAsync()).SaleDishData;
        var dayBefore = (await DaySettlementAsync()).SaleDishData;
        // The bill is opened with Dish(3) and saved, so its ordered lines exist before one unit is
        // given and one returned.
        var bill = await OpenTableWithDishAsync(HandoverDishTable, Dish(3));
        await bill.StandartSaveOrder(SaveParam(), null);
        // The first line that is no longer in the shop cart is the ordered noodles that the give
        // and return steps act on.
        var noodles = bill.OrderLogic.OrderItems.First(t => !t.IsShopCart);
        // One unit is given away and then one unit is returned.
        await bill.OrderItemPresent(new ManualPresentParamVModel { ItemIdNumMaps = { [noodles.Id] = 1 }, OperatorId = StaffId, OperatorName = "Service test" });
        await bill.ReturnOrderItem(new ReturnOrderItemParamVModel { ItemIdNumMaps = { [noodles.Id] = 1 }, OperatorId = StaffId, OperatorName = "Service test" });
        // Paying TotalObligationAmount settles whatever the bill owes after the give and the
        // return.
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });

        var sale = (await ShiftDayAsync()).SaleDishData;
        var day = (await DaySettlementAsync()).SaleDishData;

        // 1 sold, 1 given (both sold), 1 returned; the other tests' noodles are taken off
        static decimal Sold(IEnumerable<(string Name, decimal Num)> rows, string name) => rows.Where(t => t.Name == name).Sum(t => t.Num);
        // Sold adds up the quantity of every row with the given name, so rows from other bills
        // drop out in the difference; the sale count must rise by 2.
        Assert.Equal(2, Sold(sale.DishSummary.Select(t => (t.Name, t.SaleNum)), "Test noodles") - Sold(shiftBefore.DishSummary.Select(t => (t.Name, t.SaleNum)), "Test noodles"));
        Assert.Equal(2, Sold(sale.DishSpecSummary.Select(t => (t.Name, t.SaleNum)), "Test noodles(Bowl)") - Sold(shiftBefore.DishSpecSummary.Select(t => (t.Name, t.SaleNum)), "Test noodles(Bowl)"));
        // One bowl at 12.5 is returned and one bowl at 12.5 is given away, so each amount rises by
        // 12.5.
        Assert.Equal(12.5m, Sold(sale.DishReturnSummary.Select(t => (t.DishName, t.ReturnAmount)), "Test noodles") - Sold(shiftBefore.DishReturnSummary.Select(t => (t.DishName, t.ReturnAmount)), "Test noodles"));
        Assert.Equal(12.5m, Sold(sale.DishGiveSummary.Select(t => (t.DishName, t.GiveAmount)), "Test noodles") - Sold(shiftBefore.DishGiveSummary.Select(t => (t.DishName, t.GiveAmount)), "Test noodles"));
        // The per-type totals must add up to the per-dish totals, so no sold dish is left out of
        // the type tab.
        Assert.Equal(sale.DishSummary.Sum(t => t.SaleNum), sale.DishTypeSummary.Sum(t => t.SaleNum));
        Assert.Equal(2, Sold(day.DishSummary.Select(t => (t.Name, t.SaleNum)), "Test noodles") - Sold(dayBefore.DishSummary.Select(t => (t.Name, t.SaleNum)), "Test noodles"));
        // The day settlement counts units rather than amounts for returns and gifts: one of each.
        Assert.Equal(1, Sold(day.DishReturnSummary.Select(t => (t.DishName, t.ReturnNum)), "Test noodles") - Sold(dayBefore.DishReturnSummary.Select(t => (t.DishName, t.ReturnNum)), "Test noodles"));
        Assert.Equal(1, Sold(day.DishGiveSummary.Select(t => (t.DishName, t.GiveNum)), "Test noodles") - Sold(dayBefore.DishGiveSummary.Select(t => (t.DishName, t.GiveNum)), "Test noodles"));
    }

    [Fact]
    public async Task MemberCreditAndCouponPays_AndATopUp_AreCountedInTheMemberCreditAndGroupBuyingTabs()
    {
        await _service.SignInAsync(); // the shift is open
        // MemberAsync returns the member card that logs in to the bill below.
        var card = await MemberAsync();
        var handover = await HandoverService.GetCurrentHandoverAsync();
        var shiftBefore = await ShiftDayAsync();
        var dayBefore = await DaySettlementAsync();
        // a credit customer of its own, so that the others' debts stay as the stand-in seeds them
        var creditor = $"Test creditor {DateTime.Now.Ticks}";
        // The saved customer's id, returned by the API, is what CreditPay needs.
        var creditorId = await new CreditApi().CreditCustomerSaveAsync(new CreditCustomerSaveModel { Name = creditor });

        // 37.5: 会员储值 12.5, 挂账 12.5 to the credit customer, a 美团 coupon for the rest; then a 现金 充值 of 100
        var bill = await OpenTableWithDishAsync(HandoverPaysTable, Dish(3));
        await bill.StandartSaveOrder(SaveParam(), null);
        // The member logs in before MemberPay, because that payment draws on the logged-in card.
        await bill.MemberLogin(card);
        await bill.MemberPay(new MemberCardPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" },
            new BiPaymentPatternInfo { PaymentPatternId = StoredPatternId, PaymentPatternType = 2, PaymentPatternName = "会员储值" });
        await bill.CreditPay(new CreditPayParamVModel { Amount = 12.5m, CreditorId = creditorId, CreditorName = creditor, OperatorId = StaffId, OperatorName = "Service test" },
            new BiPaymentPatternInfo { PaymentPatternType = (int)PaymentPatternType.CreditPay, PaymentPatternName = "挂账" });
        // One group coupon, TP0002, is used to pay the rest of the bill.
        await bill.ThirdGroupCouponPay(new ThirdGroupCouponPayParamVModel { CouponCode = "TP0002", CouponCodes = { "TP0002" }, UsedCouponNum = 1, PlatformType = ThirdPlatformType.Meituan, OperatorId = StaffId, OperatorName = "Service test" },
            new BiPaymentPatternInfo { PaymentPatternType = (int)PaymentPatternType.MeiTuan, PaymentPatternName = "美团" });
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // The cash top-up of 100 is recorded under the current handover.
        await CashRechargeAsync(100, handover.Id);
        var shift = await ShiftDayAsync();
        var day = await DaySettlementAsync();

        // 会员统计: the top-up and the balance spent; the card count from the cloud
        Assert.Equal((100m, 12.5m), (shift.MemberData.MemberRecharge.RechargeAmount - shiftBefore.MemberData.MemberRecharge.RechargeAmount,
            shift.MemberData.MemberConsumption.RechargeAmount - shiftBefore.MemberData.MemberConsumption.RechargeAmount));
        // The member count only needs to be positive, because it is a total rather than a
        // per-shift change.
        Assert.True(shift.MemberData.MemberCount.TotalMemberCount > 0);
        Assert.Equal((100m, 12.5m), (day.MemberData.MemberRecharge.RechargeAmount - dayBefore.MemberData.MemberRecharge.RechargeAmount,
            day.MemberData.MemberConsumption.RechargeAmount - dayBefore.MemberData.MemberConsumption.RechargeAmount));
        // 挂账统计: the credit customer with the bill's credit
        decimal Credit(List<HandoverCreditOrderDataViewModel> rows) => rows.Where(t => t.CreditCustomerName == creditor).Sum(t => t.CreditAmount);
        Assert.Equal(12.5m, Credit(shift.CreditData.CreditOrderDataList) - Credit(shiftBefore.CreditData.CreditOrderDataList));
        Assert.Equal(12.5m, day.CreditData.CreditOrderDataList.Where(t => t.CreditCustomerName == creditor).Sum(t => t.CreditAmount)
            - dayBefore.CreditData.CreditOrderDataList.Where(t => t.CreditCustomerName == creditor).Sum(t => t.CreditAmount));
        // 团购统计: the 美团 coupon under its platform's tab
        Assert.Equal(1, shift.GroupCouponDatas.Where(t => t.PaymentAccountType == (long)PaymentPatternType.MeiTuan).Sum(t => t.PayCount)
            - shiftBefore.GroupCouponDatas.Where(t => t.PaymentAccountType == (long)PaymentPatternType.MeiTuan).Sum(t => t.PayCount));
        Assert.Equal(1, day.GroupCouponDatas.Where(t => t.PaymentAccountType == (long)PaymentPatternType.MeiTuan).Sum(t => t.PayCount)
            - dayBefore.GroupCouponDatas.Where(t => t.PaymentAccountType == (long)PaymentPatternType.MeiTuan).Sum(t => t.PayCount));
    }

    [Fact]
    public async Task SettledTakeoutBill_IsCountedInTheTakeoutTabUnderItsPlatform()
    {
        await _service.SignInAsync(); // the shift is open
        var shiftBefore = await ShiftDayAsync();
        var dayBefore = await DaySettlementAsync();
        var bill = await OpenTableWithDishAsync(HandoverTakeoutTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // The bill is settled in cash first and only then marked as a takeout order.
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // the bill is a 美团 takeout: its source and the platform's order, as the takeout import writes them
        var consumptionId = bill.OrderLogic.Consumption.Id;
        // The source is changed after checkout, so the settled bill counts under the takeout
        // platform.
        await ExecuteAsync("UPDATE `pos_consumption` SET `order_source` = @source WHERE `id` = @id", ("@source", (int)OrderSourceType.Meituan), ("@id", consumptionId));
        // The takeout order's figures are 12.5 for dishes plus 3 for delivery, 15.5 in total;
        // merchant income is 12.5 less 1 commission, which gives 11.5.
        await DbConnectHelper.Db.Insertable(new TpThirdTakeoutOrderInfo
        {
            Id = consumptionId + 1, ThirdPlatformType = 6, ThirdOrderId = "MT" + consumptionId, ConsumptionId = consumptionId, DishAmount = 12.5m, DeliveryFeeAmount = 3m,
            TotalActualAmount = 15.5m, PlatformCommissionAmount = 1m, MerchantIncomeAmount = 11.5m, StatusCode = 1
        }).ExecuteCommandAsync();
        try
        {
            var shift = await ShiftDayAsync();
            var day = await DaySettlementAsync();

            decimal Income(IEnumerable<(OrderSourceType Source, decimal Income)> rows) => rows.Where(t => t.Source == OrderSourceType.Meituan).Sum(t => t.Income);
            // Income sums MerchantIncomeAmount over the matching source, so the tab must gain
            // 11.5, not the 15.5 total.
            Assert.Equal(11.5m, Income(shift.ThirdTakeoutOrderDatas.Select(t => (t.OrderSource, t.MerchantIncomeAmount))) - Income(shiftBefore.ThirdTakeoutOrderDatas.Select(t => (t.OrderSource, t.MerchantIncomeAmount))));
            Assert.Equal(11.5m, Income(day.ThirdTakeoutOrderDatas.Select(t => (t.OrderSource, t.MerchantIncomeAmount))) - Income(dayBefore.ThirdTakeoutOrderDatas.Select(t => (t.OrderSource, t.MerchantIncomeAmount))));
        }
        finally
        {
            // The inserted takeout order is removed by its consumption id, even if the assertions
            // fail.
            await ExecuteAsync("DELETE FROM `tp_third_takeout_order` WHERE `consumption_id` = @id", ("@id", consumptionId));
        }
    }
}
