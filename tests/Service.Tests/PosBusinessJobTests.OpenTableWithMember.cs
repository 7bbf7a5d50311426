using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>开台 with a member logged in at the 开台 dialog: the bill carries the card as the order page's member login writes it.</summary>
public partial class PosBusinessJobTests
{
    private const long MemberOpenTable = 990000000000501;

    [Fact]
    public async Task OpeningATableWithAMember_KeepsTheCardsLevelOnTheBill()
    {
        var card = await MemberAsync();
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TP501', 'TP501', 4, 9100, 1, 1)", ("@id", MemberOpenTable), ("@floor", FloorId));
        _tables.Add(MemberOpenTable);

        var orderId = await OrderService.AddOrderBySingle(new AddOrderVModel
        {
            TableId = MemberOpenTable, PeopleNum = 2, CreateBy = StaffId, BanquetNum = 1, MemberCard = card,
            OrderSource = OrderSourceType.开台, PropertyType = OrderPropertyType.堂食, OrderType = OrderType.普通订单
        });
        var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_order` WHERE `id` = @id", ("@id", orderId)));
        Track(consumptionId);

        // the table card shows the level of the card that the reloaded bill holds
        var bill = await ConsumptionService.CreateConsumptionServiceFromShopCart(consumptionId);
        Assert.Equal("金卡会员", bill.OrderLogic.CardInfo?.LevelName);
    }
}
