using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The order page's jobs through the business layer: a table opened as the table page does is one the order page edits.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long OrderPageTable = 990000000000164;

    [Fact]
    public async Task OpenedTable_HasAStatusTheOrderPageEdits()
    {
        var bill = await OpenTableWithDishAsync(OrderPageTable);

        // OrderDishPage edits only an order that is being eaten (AlreadyEat) or pre-settled (PrePay)
        Assert.Equal(DiningOrderStatus.AlreadyEat, bill.OrderLogic.MainOrder.Order.OrderStatus);
        Assert.Equal((int)DiningOrderStatus.AlreadyEat, Convert.ToInt32(await ScalarAsync(
            "SELECT `order_status` FROM `pos_order` WHERE `consumption_id` = @id", ("@id", bill.OrderLogic.Consumption.Id))));
    }
}
