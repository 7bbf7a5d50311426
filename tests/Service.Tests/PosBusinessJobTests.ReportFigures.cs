using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ParamModel.Report;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 储值明细 over a member's balance pay as a bill's member pay sends it to the cloud stand-in (member/BalanceChange);
/// 菜品敏感操作 and 订单敏感操作稽核 over a dish given and discounts made with a reason, the operator of a dish returned at the order page,
/// and 营业数据's 未结账 over a table still dining, as the service uploads the bills.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long GiftReasonTable = 990000000003601, OpenBillTable = 990000000003602, ReturnOperatorTable = 990000000003603;

    [Fact]
    public async Task OrderedDishesOfATableStillDining_CountInTheUnpaidBusiness()
    {
        await UseCloudAsync();
        var day = DataCache.Instance.CurrentBusinessDate.Date;
        async Task<decimal> UnpaidAsync() => (await new ReportApi().BusinessOverviewSummaryData(new BusinessOverviewReportParamModel { BeginTime = day, EndTime = day })).BusinessSummary.TakeOrginAmount;
        var before = await UnpaidAsync();

        var bill = await OpenTableWithDishAsync(OpenBillTable, Dish(2));
        // the opened table is uploaded before anything is ordered
        await UploadedAsync(bill.OrderLogic.Consumption.Id);
        await bill.StandartSaveOrder(SaveParam(), null);

        // two bowls of 12.50, uploaded as ordered
        Assert.True(await _service.EventuallyAsync(async () => await UnpaidAsync() - before == 25m, TimeSpan.FromSeconds(20)));
    }

    [Fact]
    public async Task ReasonsOfAGiftAndOfDiscounts_AndTheirAuthorizer_ReadInTheSensitiveOperations()
    {
        await UseCloudAsync();
        var bill = await OpenTableWithDishAsync(GiftReasonTable, Dish(2));
        await bill.StandartSaveOrder(SaveParam(), null);
        var noodles = bill.OrderLogic.OrderItems.First(t => !t.IsShopCart);
        // one bowl given, the other at 9折 by itself and again by the whole bill's 9折
        await bill.OrderItemPresent(new ManualPresentParamVModel { ItemIdNumMaps = { [noodles.Id] = 1 }, ReasonId = 1, ReasonName = "Test regular guest", OperatorId = StaffId, OperatorName = "Service test" });
        await bill.SetItemManualDiscount(new ManualItemDiscountParamVModel
        {
            Type = ManualItemDiscountParamVModel.DiscountType.Discount, DiscountOrAmount = 9, GroupUniFlags = { noodles.GroupUniFlag },
            ReasonId = 2, ReasonName = "Test item reason", OperatorId = StaffId, OperatorName = "Service test", AuthId = StaffId, AuthName = "Test authorizer"
        });
        await bill.SetOrderManualDiscount(new ManualOrderDiscountParamVModel
            { Type = ManualOrderDiscountParamVModel.DiscountType.Rate, DiscountOrAmount = 9, ReasonId = 3, ReasonName = "Test order reason", OperatorId = StaffId, OperatorName = "Service test", AuthId = StaffId, AuthName = "Test authorizer" });
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await CheckOutAsync(bill);
        await UploadedAsync(bill.OrderLogic.Consumption.Id);

        var day = DataCache.Instance.CurrentBusinessDate.Date;
        var gifts = await new ReportApi().GetDishExceptionData(new DishExceptionReportParamModel
            { BeginTime = day, EndTime = day, ExceptionType = 7, OrderNo = bill.OrderLogic.Consumption.SerialNumber, PageSize = 20 });
        var discounts = await new ReportApi().GetConsumptionExceptionData(new ConsumptionExceptionReportParamModel
            { BeginTime = day, EndTime = day, ExceptionType = 4, OrderNo = bill.OrderLogic.Consumption.SerialNumber, PageSize = 20 });

        // 菜品敏感操作's 菜品赠送 and 订单敏感操作稽核's 折扣
        Assert.Equal(("Test noodles", "Test regular guest"), (gifts.Items.Single().DishName, gifts.Items.Single().Reason));
        Assert.Equal(new[] { "Test item reason", "Test order reason" }, discounts.Items.Select(t => t.Reason).Order());
        Assert.All(discounts.Items, t => Assert.Equal("Test authorizer", t.Authorizer));
    }

    [Fact]
    public async Task DishReturnedAtTheOrderPage_NamesTheSignedInStaff()
    {
        // signed in for this test's own flow, as the POS's login does
        ServiceContext.Current = new ServiceContext { User = new AccountService().AccountLogin(StaffSerial, StaffPassword, false) };
        var bill = await OpenTableWithDishAsync(ReturnOperatorTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        var noodles = bill.OrderLogic.OrderItems.First(t => !t.IsShopCart);

        // the order page's 退菜 dialog names the dishes, the reason and nobody
        await bill.ReturnOrderItem(new ReturnOrderItemParamVModel { ItemIdNumMaps = { [noodles.Id] = 1 }, ReasonName = "Test wrong dish" });

        Assert.Equal((StaffId, ServiceContext.Current.User.DisplayName), (Convert.ToInt64(await ScalarAsync("SELECT `return_staff_id` FROM `pos_order_dish` WHERE `id` = @id", ("@id", noodles.Id))),
            (string)await ScalarAsync("SELECT `return_staff_name` FROM `pos_order_dish` WHERE `id` = @id", ("@id", noodles.Id))));
    }

    [Fact]
    public async Task BalancePayOfABill_ReadsInTheStoredValueDetail_AsTheMembersConsumption()
    {
        // 1.00 paid from 张三's balance as a bill's member pay sends it (会员消费支付), then put back
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
        var no = $"8{ShopCode}{DateTime.Now.Ticks}";
        await new BalanceChangeService().BalanceChangeAsync(false, new MemberCardBalanceChangeParamModel { CardId = 5001, SelfBalance = 1, BusinessType = BusinessType.MemberExpensePayment, TradeNo = no });
        await new BalanceChangeService().BalanceChangeAsync(true, new MemberCardBalanceChangeParamModel { CardId = 5001, SelfBalance = 1, BusinessType = BusinessType.Member_Balance_Stored, TradeNo = "9" + no[1..] });

        var flows = await new ReportApi().GetRechargeDetailData(new MemRechargeDetailParamModel { BeginTime = DateTime.Today.AddDays(-1), EndTime = DateTime.Today.AddDays(1), OrderNo = no, PageSize = 20 });

        Assert.Equal(("会员消费支付", -1m), (flows.Items.Single().BusinessTypeStr, flows.Items.Single().ChangeSelfBalance));
    }
}
