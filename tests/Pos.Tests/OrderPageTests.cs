using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores;

namespace Pos.Tests;

/// <summary>
/// 点菜页：菜品转为点菜模型、未打开对话框时关闭页面对话框
/// </summary>
public class OrderPageTests
{
    [Fact]
    public void PlainDish_KeepsItsPropertyInTheOrderingModel()
    {
        // OrderDishHelper orders a plain dish only when its DishModel says Normal
        Assert.Equal(DishPropertyType.Normal, new BiDishInfo { DishProperty = 1, ExtraConfigJson = "{}" }.CopyToDishModel().DishProperty);
    }

    [Fact]
    public async Task ClosingPageDialogs_WithNoneShown_GoesOn()
    {
        var interactive = new OrderDishInteractive(null!, null!);

        Assert.True(await interactive.ClosePageDialog());
    }
}
