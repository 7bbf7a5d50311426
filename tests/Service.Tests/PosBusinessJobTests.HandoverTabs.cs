using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 交班详情 and 日结详情's other tabs: 菜品统计 (sold, returned and given dishes), 会员, 挂账, 团购 and 外卖.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long HandoverDishTable = 990000000003501;

    [Fact]
    public async Task DishesSoldGivenAndReturned_AreListedInTheHandoverAndDaySettlementDishTabs()
    {
        await _service.SignInAsync(); // the shift is open
        var handover = await HandoverService.GetCurrentHandoverAsync();
        var bill = await OpenTableWithDishAsync(HandoverDishTable, Dish(3));
        await bill.StandartSaveOrder(SaveParam(), null);
        var noodles = bill.OrderLogic.OrderItems.First(t => !t.IsShopCart);
        await bill.OrderItemPresent(new ManualPresentParamVModel { ItemIdNumMaps = { [noodles.Id] = 1 }, OperatorId = StaffId, OperatorName = "Service test" });
        await bill.ReturnOrderItem(new ReturnOrderItemParamVModel { ItemIdNumMaps = { [noodles.Id] = 1 }, OperatorId = StaffId, OperatorName = "Service test" });
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });

        var shift = await new HandoverService().GetResultViewByHandoverAsync(handover, true, true);
        var sale = shift.BusinessDayPayDatas.Single(t => t.DataDate == DataCache.Instance.CurrentBusinessDate.Date).SaleDishData;
        var day = (await DaySettlementAsync()).SaleDishData;

        // 1 sold, 1 given (both sold), 1 returned
        Assert.Equal(2, sale.DishSummary.Single(t => t.Name == "Test noodles").SaleNum);
        Assert.Equal(2, sale.DishSpecSummary.Single(t => t.Name == "Test noodles(Bowl)").SaleNum);
        Assert.Equal((1m, 12.5m), sale.DishReturnSummary.Where(t => t.DishName == "Test noodles").Select(t => (t.ReturnNum, t.ReturnAmount)).Single());
        Assert.Equal((1m, 12.5m), sale.DishGiveSummary.Where(t => t.DishName == "Test noodles").Select(t => (t.GiveNum, t.GiveAmount)).Single());
        Assert.Equal(sale.DishSummary.Sum(t => t.SaleNum), sale.DishTypeSummary.Sum(t => t.SaleNum));
        Assert.Equal(2, day.DishSummary.Single(t => t.Name == "Test noodles").SaleNum);
        Assert.Equal(1, day.DishReturnSummary.Single(t => t.DishName == "Test noodles").ReturnNum);
        Assert.Equal(1, day.DishGiveSummary.Single(t => t.DishName == "Test noodles").GiveNum);
    }
}
