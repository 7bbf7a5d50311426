/*
 * Tests that write a day's bills straight into the POS tables and hand each bill to the service's
 * upload worker. They then ask ReportApi for that same day and compare the figures. Each test
 * takes a random day of its own, so bills from other tests never fall into its range. UploadAsync
 * derives the bill totals from its dish and promo tuples, using the same rules it writes into the
 * dish rows. UploadMemberBillAsync writes a fixed bill of 72, split between the member's balance
 * and cash. All ids are random and registered with the fixture through Track.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ParamModel.Report;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The cloud stand-in's reports over a day's bills as the POS writes them, asked in this process as the report pages ask: a returned bill (退单),
/// a dish given (赠菜: its row marked, no promo row), a dish discounted, a table still open.
/// </summary>
[Collection(ServiceCollection.Name)]
public class ReportFiguresTests
{
    /// <summary>
    /// Item ids shared by the dish rows of every bill below.
    /// </summary>
    private const long Chicken = 990000000001001, Cola = 990000000001002;
    private readonly ServiceFixture _service;

    public ReportFiguresTests(ServiceFixture service) => _service = service;

    /// <summary>A business day of its own, far back (in the last century, before the other report tests' days), so that no other bill counts.</summary>
    private static DateTime Day() => new DateTime(1901, 1, 1).AddDays(Random.Shared.Next(36500));

    /// <summary>A bill of the day in the state (an open one's income is set at checkout, 0 till then), with its dish rows (item, name, number, price, returned, given; the amounts as the POS keeps them: a returned
    /// or given row takes nothing; the department and spec as a dish of the shop's base data gives them, 201 by id only and 701 标准; no return time, as 退单 leaves it), its promo rows (code, name, the dish's flag, amount) and its refunds, uploaded by the service's worker.</summary>
    private async Task UploadAsync(DateTime day, int status, string table, (long Item, string Name, int Num, decimal Price, int Return, int Free)[] dishes,
        (int Code, string Name, string Flag, decimal Amount)[] promos = null, decimal refund = 0)
    {
        // The id lies between 2^60 and long.MaxValue - 20, which leaves room for the derived row
        // ids without overflow. Dish rows take id+1+i, promo rows id+10+i and the refund row
        // id+19.
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue - 20);
        _service.Track(id);
        promos ??= Array.Empty<(int, string, string, decimal)>();
        // Only rows that were not returned count. The returned bill of two colas at 5 therefore
        // has origin 0.
        var origin = dishes.Where(d => d.Return == 0).Sum(d => d.Num * d.Price);
        // The promo rows plus the price of each unreturned given row. For the gift bill this is
        // 3.8 + 5 = 8.8, so actual is 43 - 8.8 = 34.2.
        var promo = promos.Sum(p => p.Amount) + dishes.Where(d => d.Return == 0 && d.Free != 0).Sum(d => d.Num * d.Price);
        // Statuses below 99 (the open table, status 3) keep income at 0. Statuses 99 and 102 get
        // origin minus promo, which is 0 for the returned bill.
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `consumption_status`, `business_date`, `created_on`, `bill_date`, `cancel_time`, `table_ids`, `table_names`, `serial_number`, " +
                           "`total_origin_amount`, `total_promo_amount`, `total_actual_amount`, `total_income_amount`, `people_num`, `status_code`) " +
                           "VALUES (@id, @status, @day, @day, @day, @day, @table, @table, @no, @origin, @promo, @actual, @income, 2, 1)",
            ("@id", id), ("@status", status), ("@day", day), ("@table", table), ("@no", "R" + id), ("@origin", origin), ("@promo", promo), ("@actual", origin - promo), ("@income", status < 99 ? 0 : origin - promo));
        for (var i = 0; i < dishes.Length; i++)
        {
            var d = dishes[i];
            // A returned row takes no amount.
            var amount = d.Return == 0 ? d.Num * d.Price : 0;
            // The actual amount is 0 for a given row. Otherwise it is the amount minus the code 10
            // or 11 promos whose Flag is this row's index, so the chicken gets 38 - 3.8 = 34.2.
            // The u_id "id-i" is what the promo rows point at, and return_time is
            // DateTime.MinValue.
            await ExecuteAsync("INSERT INTO `pos_order_dish` (`id`, `consumption_id`, `item_type`, `item_id`, `item_name`, `item_num`, `item_origin_price`, `item_origin_amount`, `total_origin_amount`, " +
                               "`item_actual_amount`, `is_return`, `free_type`, `u_id`, `group_uni_flag`, `department_id`, `spec_id`, `spec_name`, `return_time`, `created_name`, `status_code`) " +
                               "VALUES (@dish, @id, 1, @item, @name, @num, @price, @amount, @amount, @actual, @return, @free, @flag, @flag, 201, 701, '标准', @never, 'Test staff', 1)",
                ("@dish", id + 1 + i), ("@id", id), ("@item", d.Item), ("@name", d.Name), ("@num", d.Num), ("@price", d.Price), ("@amount", amount),
                ("@actual", d.Free != 0 ? 0 : amount - promos.Where(p => p.Flag == i.ToString() && p.Code is 10 or 11).Sum(p => p.Amount)), ("@return", d.Return), ("@free", d.Free), ("@flag", $"{id}-{i}"), ("@never", DateTime.MinValue));
        }
        for (var i = 0; i < promos.Length; i++)
        {
            // item_group_uni_flag is built as "id-Flag", so Flag "0" ties the promo to the first
            // dish row's u_id.
            await ExecuteAsync("INSERT INTO `pos_consumption_promo` (`id`, `consumption_id`, `promo_code`, `promo_name`, `item_group_uni_flag`, `total_promo_amount`, `status_code`) VALUES (@promo, @id, @code, @name, @flag, @amount, 1)",
                ("@promo", id + 10 + i), ("@id", id), ("@code", promos[i].Code), ("@name", promos[i].Name), ("@flag", $"{id}-{promos[i].Flag}"), ("@amount", promos[i].Amount));
        }
        // A refund row is written only for a positive refund.
        if (refund > 0)
            await ExecuteAsync("INSERT INTO `pos_consumption_pay_refund` (`id`, `consumption_id`, `refund_amount`, `status_code`) VALUES (@refund, @id, @amount, 1)", ("@refund", id + 19), ("@id", id), ("@amount", refund));
        await _service.UploadForReportsAsync(id);
    }

    /// <summary>A bill at A1: 宫保鸡丁 at 9折 (3.80 off, 单品手动折扣 on its flag "…-0"), 可乐 given.</summary>
    private Task UploadGiftAndDiscountAsync(DateTime day) =>
        UploadAsync(day, 99, "A1", new[] { (Chicken, "Test chicken", 1, 38m, 0, 0), (Cola, "Test cola", 1, 5m, 0, 1) }, new[] { (10, "单品手动折扣", "0", 3.8m) });

    [Fact]
    public async Task ReturnedBill_CountsInTheReturnReports_WithItsRefund()
    {
        // a 快餐 bill of two colas for 10, returned whole (退单): its dishes returned, its 10 refunded, the bill left at 0
        var day = Day();
        // Status 102 with its one row returned: origin, promo and income are all 0, and the refund
        // row carries the 10.
        await UploadAsync(day, 102, "", new[] { (Cola, "Test cola", 2, 5m, 1, 0) }, refund: 10m);

        var api = new ReportApi();
        var returns = await api.GetReturnDishStatisticsData(new ReturnDishStatisticsParamModel { BeginTime = day, EndTime = day, PageSize = 20 });
        var dishes = await api.BusinessOverviewDishSaleData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });
        var refunds = await api.GetConsumptionExceptionData(new ConsumptionExceptionReportParamModel { BeginTime = day, EndTime = day, ExceptionType = 2, PageSize = 20 });

        Assert.Equal(("Test cola", 2m), (returns.Items.Single().DishName, returns.Items.Single().ReturnUnitNum));
        Assert.Equal(2m, dishes.DishSummary.ReturnCount);
        // The refund report gives 10 both as the exception amount and as the origin, although the
        // bill's own origin is 0.
        Assert.Equal((10m, 10m), (refunds.Items.Single().ExceptionAmount, refunds.Items.Single().OriginAmount));
    }

    [Fact]
    public async Task GivenDish_CountsAsAPromo_BesideTheDiscount()
    {
        var day = Day();
        await UploadGiftAndDiscountAsync(day);

        var api = new ReportApi();
        var dishes = await api.BusinessOverviewDishSaleData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });
        var promos = await api.GetPromoStatisticsData(new PromoStatisticsParamModel { BeginTime = day, EndTime = day, PageSize = 20 });
        var sales = await api.GetConsumptionExceptionData(new ConsumptionExceptionReportParamModel { BeginTime = day, EndTime = day, ExceptionType = 6, PageSize = 20 });

        // 8.8 is the 3.8 discount plus the 5 of the given cola.
        Assert.Equal(8.8m, dishes.DishSummary.PromoAmount);
        // Only the discount has a promo row. The 赠送 line of 5 can only come from the cola row's
        // free_type.
        Assert.Equal(new[] { ("单品手动折扣", 3.8m), ("赠送", 5m) }, promos.Items.Select(p => (p.PromotionCodeName, p.PromoAmount)).ToArray());
        // Exception type 6 has a single row, the given cola's 5.
        Assert.Equal(5m, sales.Items.Single().ExceptionAmount);
    }

    [Fact]
    public async Task BusinessOverview_ShowsTheOpenTable_TheMetrics_ThePromosAndTheSensitiveOperations()
    {
        // the gift and discount bill checked out, and A3 still dining (status 3) with 宫保鸡丁 38
        var day = Day();
        await UploadGiftAndDiscountAsync(day);
        // Status 3 leaves this bill's income at 0 until checkout.
        await UploadAsync(day, 3, "A3", new[] { (Chicken, "Test chicken", 1, 38m, 0, 0) });

        var summary = await new ReportApi().BusinessOverviewSummaryData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });

        var s = summary.BusinessSummary;
        // The open table's figures are its 38, one order, the 2 people UploadAsync writes on every
        // bill, and its table name.
        Assert.Equal((38m, 1m, 2, "A3"), (s.TakeIncomeAmount, s.TakeOrderCount, s.TakePeopleNum, s.TakeTableStr));
        // The metric reads 1 although two bills were uploaded for the day, one of them still open.
        Assert.Contains(summary.MetricsTypes.SelectMany(m => m.Detials), d => (d.MetricsName, d.MetricsData) == ("订单数", "1"));
        Assert.Equal(new[] { ("单品手动折扣", 3.8m), ("赠送", 5m) }, summary.BusinessPromo.PromoTypeList.Select(p => (p.PromoTypeName, p.PromoTypeAmount)).ToArray());
        Assert.Contains(summary.BusinessExceptions.SelectMany(e => e.Details), d => (d.ExceptionTypeName, d.Count, d.Amount) == ("菜品赠送", 1m, 5m));
    }

    /// <summary>A member's bill of 72: 50 from his balance (会员储值, PaymentAccountType 10), 22 in cash, uploaded by the service's worker.</summary>
    private async Task UploadMemberBillAsync(DateTime day)
    {
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue - 20);
        _service.Track(id);
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `consumption_status`, `business_date`, `member_id`, `total_origin_amount`, `total_income_amount`, `people_num`, `status_code`) " +
                           "VALUES (@id, 99, @day, 990000000000301, 72, 72, 3, 1)", ("@id", id), ("@day", day));
        // Balance pay of 50 with pattern type 2 and account type 10, and cash of 22 with type 10
        // and account 0; 50 + 22 = 72, the bill's total.
        foreach (var (pay, pattern, name, type, account, amount) in new[] { (id + 1, 802L, "会员储值", 2, 10, 50m), (id + 2, CashPatternId, "Test cash", 10, 0, 22m) })
        {
            await ExecuteAsync("INSERT INTO `pos_consumption_pay` (`id`, `consumption_id`, `payment_pattern_id`, `payment_name`, `payment_pattern_type`, `payment_account_type`, `paid_amount`, `pay_status`, `status_code`) " +
                               "VALUES (@pay, @id, @pattern, @name, @type, @account, @amount, 3, 1)",
                ("@pay", pay), ("@id", id), ("@pattern", pattern), ("@name", name), ("@type", type), ("@account", account), ("@amount", amount));
        }
        await _service.UploadForReportsAsync(id);
    }

    [Fact]
    public async Task PaymentReconciliation_NamesTheBalancePay_AndCountsItAsBusinessIncomeOnlyWhenAsked()
    {
        var day = Day();
        await UploadMemberBillAsync(day);

        var api = new ReportApi();
        var apart = await api.BusinessOverviewPaymentData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day, IncludeAdvancePayment = 0 });
        var counted = await api.BusinessOverviewPaymentData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day, IncludeAdvancePayment = 1 });

        Assert.StartsWith("会员卡储值消费50，", apart.Desc);
        // With IncludeAdvancePayment 0, only the 22 in cash is business income and the 50 is
        // reported as member consumption. With 1, income is the full 72.
        Assert.Equal((50m, 22m, 72m), (apart.MemberConsumptionAmount, apart.BusinessIncomeAmount, counted.BusinessIncomeAmount));
    }

    [Fact]
    public async Task MemberOverview_StoredValueUse_IsWhatTheMemberPaidFromHisBalance()
    {
        var day = Day();
        await UploadMemberBillAsync(day);

        var members = await new ReportApi().BusinessOverviewMemberData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });

        // Only the 50 paid from the balance counts here, not the bill's 72.
        Assert.Equal(50m, members.MemberSummary.ConsumptionAmount);
    }

    [Fact]
    public async Task DepartmentSale_NamesTheDishesDepartment()
    {
        var day = Day();
        await UploadGiftAndDiscountAsync(day);

        var rows = await new ReportApi().GetDepartmentSaleStatisticsData(new DepartmentSaleStatisticsParamModel { BeginTime = day, EndTime = day, PageSize = 20 });

        // UploadAsync writes department 201 on every dish row; the name 厨房 comes from the shop's
        // base data.
        Assert.All(rows.Items, r => Assert.Equal((201L, "厨房"), (r.DepartmentId, r.DepartmentName)));
        // One row for each of the gift bill's two dishes.
        Assert.Equal(2, rows.Items.Count);
    }

    [Fact]
    public async Task DishExceptions_NameTheDiscountedDish_AndDateTheReturnedBillsDishes()
    {
        // The 11-hour offset gives the bill's time a non-midnight hour, so the formatted time
        // checked below is not just a date.
        var day = Day().AddHours(11);
        await UploadGiftAndDiscountAsync(day);
        await UploadAsync(day, 102, "", new[] { (Cola, "Test cola", 2, 5m, 1, 0) }, refund: 10m);

        var api = new ReportApi();
        var discounts = await api.GetDishExceptionData(new DishExceptionReportParamModel { BeginTime = day, EndTime = day, ExceptionType = 4, PageSize = 20 });
        var returns = await api.GetDishExceptionData(new DishExceptionReportParamModel { BeginTime = day, EndTime = day, ExceptionType = 8, PageSize = 20 });

        // Exception type 4 gives the chicken's origin of 38 and the 3.8 manual discount.
        Assert.Equal(("Test chicken", 38m, 3.8m), (discounts.Items.Single().DishName, discounts.Items.Single().DishOriginAmount, discounts.Items.Single().ExceptionAmount));
        // return_time was left at DateTime.MinValue, yet the returned dish is dated with the
        // bill's time, formatted to the second.
        Assert.Equal(day.ToString("yyyy-MM-dd HH:mm:ss"), returns.Items.Single().OperatorTimeStr);
    }

    [Fact]
    public async Task SpecSaleSummary_SumsEachSpecOnce()
    {
        // two dishes of the one spec (标准): 按规格汇总统计 gives one row of both
        var day = Day();
        await UploadGiftAndDiscountAsync(day);

        var specs = await new ReportApi().GetSpecSaleStatisticsData(new SpecSaleStatisticsParamModel { BeginTime = day, EndTime = day, StatisticsType = 0, PageSize = 20 });

        var row = Assert.Single(specs.Items);
        // Both dishes carry spec 701, so one row holds both units and takes 100% of sales.
        Assert.Equal(("标准", 2m, "100%"), (row.SpecName, row.SaleNum, row.SaleNumRatio));
    }

    [Fact]
    public async Task DishSale_GivesItsSummaryMetrics()
    {
        var day = Day();
        await UploadGiftAndDiscountAsync(day);

        var dishes = await new ReportApi().BusinessOverviewDishSaleData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day });

        // 43 is 38 + 5; the 8.80 is the discount plus the given cola, leaving 34.20.
        Assert.Equal(new[] { ("菜品销售金额", "43.00"), ("菜品优惠金额", "8.80"), ("菜品收入", "34.20") }, dishes.DishSummaryMetrics.Select(m => (m.Name, m.Amount)).ToArray());
    }
}
