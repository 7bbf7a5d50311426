using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 扫优惠券 on a bill that is checked out: the service uploads the bill with the coupon's code, and the cloud stand-in then
/// answers the coupon as used up, so the next bill can't use it.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long CouponUsedTable = 990000000000601, CouponNextTable = 990000000000602;

    [Fact]
    public async Task ACouponUsedOnACheckedOutBill_IsRefusedOnTheNextBill()
    {
        await UseCloudAsync();
        // 8 bowls of 12.50: the 100.00 that 满100减20 (202600000000009101 of the stand-in) asks
        async Task<ConsumptionService> BillWithTheCouponAsync(long table)
        {
            var bill = await OpenTableWithDishAsync(table, Dish(8));
            await bill.StandartSaveOrder(SaveParam(), null);
            await bill.SaveCoupons(new() { await new CouponApi().QueryByNo("202600000000009101") });
            return bill;
        }
        var useIt = new List<UseCouponParamVModel> { new() { CouponId = 9101, UsedNum = 1 } };
        var bill = await BillWithTheCouponAsync(CouponUsedTable);
        await bill.UseCoupons(useIt);
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // the service's upload worker sends the checked-out bill to the cloud
        await UploadedAsync(bill.OrderLogic.Consumption.Id);

        var next = await BillWithTheCouponAsync(CouponNextTable);

        Assert.Equal("优惠券可用次数不足，剩余0次", (await Assert.ThrowsAsync<MessageException>(() => next.UseCoupons(useIt))).Message);
    }
}
