using Bunit;
using DALLALIN.RMS.Business.Services;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>The order centre (订单) on a table bill checked out and then cleared (清台): still a checked-out bill.</summary>
public partial class PosBusinessJobTests
{
    private const long ClearedBillTable = 990000000000401;

    [Fact]
    public async Task ClearedTableBill_OffersTheAfterCheckoutActions()
    {
        var bill = await CheckedOutTableBillAsync(ClearedBillTable);
        await (await ConsumptionService.CreateConsumptionServiceFromShopCart(bill.OrderLogic.Consumption.Id)).ClearTable();

        var (context, root) = await ShowOrderCentreAsync(bill.OrderLogic.Consumption.SerialNumber);
        await using var _ = context;

        Assert.All(new[] { "标记测试单", "退单/退菜", "反结账", "开发票" }, text => Assert.Contains(root.FindAll("button"), b => b.TextContent.Trim() == text));
    }
}
