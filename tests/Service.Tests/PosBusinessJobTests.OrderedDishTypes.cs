using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// An ordered dish keeps its big type in its row (big_item_type_id), which the uploaded bill's dish reports (菜品综合统计's 大类) read.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task OrderedDish_IsSavedWithItsBigType()
    {
        const long tableId = 990000000000622, typeId = 990000000000623;
        // a dish of a big type without small types: its own type is its big type
        var dish = new DishPriceModel
        {
            Dish = new DishModel { DishId = Noodles.Dish.DishId, DishName = "Test noodles", DishTypeId = typeId, IsEnable = 1 },
            DishType = new DishTypeModel { DishTypeId = typeId, DishTypeName = "Test big type" },
            Specs = Noodles.Specs
        };
        var bill = await OpenTableWithDishAsync(tableId, new() { BusinessLogicBiz.OrderOneDish(dish, null, 1) });

        await bill.StandartSaveOrder(SaveParam(), null);

        Assert.Equal(typeId, Convert.ToInt64(await ScalarAsync("SELECT MAX(`big_item_type_id`) FROM `pos_order_dish` WHERE `consumption_id` = @id",
            ("@id", bill.OrderLogic.Consumption.Id))));
    }
}
